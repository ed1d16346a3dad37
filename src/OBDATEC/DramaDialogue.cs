/*
 * Dialogue box speaker that types out text one piece at a time. SetComponent finds the labels and
 * sprites by child object name and builds the alpha tween. Display reads the name, content and
 * talker prefab from actionData, shows or hides the name tag, and starts the StartDisplay
 * coroutine. That coroutine adds one piece per TimePerWord. Skip stops it and shows the full text.
 * Either way ActionFinished calls the stored callback once and shows the arrow. The arrow being
 * active marks a finished line, so the next Display plays the click sound and hides it.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace OBDATEC
{
    public class DramaDialogue : DramaSpeaker 
    {
        enum NameTagState
        {
            /// <summary>
            /// A speaker ID equal to 1 hides the name tag.
            /// </summary>
            Close = 1,
        }

        public string Content = "[00FF00]DialogueContent[-]";
        public string Name = "Speaker";
        public GameObject Arrow;
        public GameObject NameTag;
        public UILabel DialogueLabel;
        public UILabel NameLabel;
        public UISprite DialogueBackground;
        public UISprite NameBackground;
        public Action OnTextFinishedCallback;

        /// <summary>
        /// The running typing coroutine, kept so Skip can stop it.
        /// </summary>
        IEnumerator _cacheCoroutine;

        #region Methods of [DramaActor]

        IEnumerator CacheCoroutine
        {
            get { return _cacheCoroutine; }
            set { _cacheCoroutine = value; }
        }

        [ContextMenu("Execute")]
        public override void SetComponent()
        {
            UILabel[] uiLabels = this.gameObject.GetComponentsInChildren<UILabel>();
            for (int i = 0; i < uiLabels.Length; i++)
            {
                // Matching uses the child object's name; if several share a name, the last one
                // found wins.
                if (uiLabels[i].gameObject.name == "DialogueLabel")
                {
                    DialogueLabel = uiLabels[i];
                }
                else if (uiLabels[i].gameObject.name == "NameLabel")
                {
                    NameLabel = uiLabels[i];
                }
            }

            UISprite[] uiSprites = this.gameObject.GetComponentsInChildren<UISprite>();
            for (int i = 0; i < uiSprites.Length; i++)
            {
                if (uiSprites[i].gameObject.name == "DialogueSprite")
                {
                    DialogueBackground = uiSprites[i];
                }
                else if (uiSprites[i].gameObject.name == "NameSprite")
                {
                    NameBackground = uiSprites[i];
                }
            }

            // Missing parts are only logged, so later calls that use them may fail.
            if (DialogueLabel == null)
            {
                Debug.LogError("[DramaDialogue.SetComponent] Can not find label [DialogueLabel]");
            }

            if (NameLabel == null)
            {
                Debug.LogError("[DramaDialogue.SetComponent] Can not find label [NameLabel]");
            }

            if (DialogueBackground == null)
            {
                Debug.LogError("[DramaDialogue.SetComponent] Can not find sprite [DialogueSprite]");
            }

            if (NameBackground == null)
            {
                Debug.LogError("[DramaDialogue.SetComponent] Can not find sprite [NameSprite]");
            }

            TweenAlpha alphaTweener = DramaHelper.GetAlphaTweener(this.gameObject, 0, 1, DramaManager.Instance.FadeDuration);
            UIPlayTween tweenController = DramaHelper.GetTweenController(this.gameObject);
            this.AlphaTweeners = new TweenAlpha[] { alphaTweener };
            this.TweenControllers = new UIPlayTween[] { tweenController };
        }

        public override void Display(int speakerID, string[] actionData, Action callback)
        {
            // The indices follow DramaSpeaker.ActionDataIndex: 0 is the name, 1 the content, 2 the
            // talker prefab.
            string content = actionData[(int)ActionDataIndex.Content];
            string name = actionData[(int)ActionDataIndex.Name];
            string spawnPrefabPath = actionData[(int)ActionDataIndex.TalkerPrefabName];

            var contentBuilder = new StringBuilder();
            var colorCode = new List<string>();
            OnTextFinishedCallback = callback;
            Content = content;
            Name = name;
            NameLabel.text = name;

            // Clears the label so typing starts from empty.
            DialogueLabel.text = string.Empty;
            this.NameTag.SetActive(!(speakerID == (int)NameTagState.Close));

            // Splits the content into the pieces that StartDisplay shows one by one.
            DramaHelper.SetColorCode(content, colorCode);
            DramaManager.Instance.SetTalkers(spawnPrefabPath);
            
            // An active arrow means the previous line finished, so advancing plays the click sound
            // and hides the arrow.
            if (Arrow.activeInHierarchy)
            {
                AudioPrefabController.Instance.PlayAudio(DramaManager.Instance.ClickedSound, AudioPrefabController.AudioType.Sound, false);
                SetArrowActive(false);
            }

            _cacheCoroutine = StartDisplay(colorCode, contentBuilder);
            StartCoroutine(_cacheCoroutine);
        }

        IEnumerator StartDisplay(List<string> content, StringBuilder builder)
        {
            // One WaitForSeconds is reused for every tick instead of being created anew each loop.
            var timeTick = new WaitForSeconds(DramaManager.Instance.TimePerWord);
            int wordIndex = 0;
            int allWordCount = content.Count;
            while (allWordCount > wordIndex)
            {
                // Each tick adds one more piece and shows the text so far. For example, with
                // pieces A, B, C the label shows "A", then "AB", then "ABC", and ActionFinished
                // runs after the last wait.
                builder.Append(content[wordIndex]);
                this.DialogueLabel.text = builder.ToString();
                wordIndex++;
                yield return timeTick;
            }

            this.ActionFinished();
        }

        public override void Clear()
        {
            Name = string.Empty;
            NameLabel.text = string.Empty;
            Content = string.Empty;
            DialogueLabel.text = string.Empty;
            SetArrowActive(false);
        }
        
        #endregion

        #region Protected methods

        public override void Skip()
        {
            StopCoroutine(_cacheCoroutine);
            // Shows the whole stored content at once in place of the partial text.
            this.DialogueLabel.text = this.Content;
            this.ActionFinished();
        }

        protected override void SetDepth()
        {
            DialogueBackground.depth = GetDramaActorDepth(ActorDepthType.Dialogue);
            // Layered from the bottom up: box 50, text 51, name box 51, name text 52, so the
            // labels draw over their backgrounds.
            DialogueLabel.depth = DialogueBackground.depth + 1;
            NameBackground.depth = DialogueBackground.depth + 1;
            NameLabel.depth = NameBackground.depth + 1;
        }

        #endregion

        #region Private methods
        void SetArrowActive(bool value)
        {
            if (this.Arrow != null)
                Arrow.SetActive(value);
        }

        void ActionFinished()
        {
            // On done
            if (OnTextFinishedCallback != null)
            {
                OnTextFinishedCallback();
                // The callback is cleared after its first call, so finishing by typing and by Skip
                // does not report twice.
                OnTextFinishedCallback = null;
            }
            // The arrow signals that the line is done and the player can advance.
            SetArrowActive(true);
        }

        #endregion
    }
}
