/*
 * Character actor made of a body widget and a set of emotion overlays. SetComponent gathers the
 * EmotionBehavior children and stores their tweeners after the body's own, which takes slot 0.
 * SetEmotion turns on the overlay that matches the requested type and turns off the others.
 * SetColorAndDepth brightens and raises the speaker, and dims and lowers everyone else. A static
 * counter shared by all characters alternates non-speakers between two depths. After a fade-out
 * the body and all overlays are deactivated.
 */
using UnityEngine;
using System;

namespace OBDATEC
{
    public class DramaCharacter : BaseDramaActor
    {
        /// <summary>
        /// Shared by every DramaCharacter instance, not kept per object.
        /// </summary>
        static int _activeActorCount = 0;

        public EmotionBehavior[] Emotions;
        public UIWidget Character;

        public Action OnEmotionFinishedCallback;

        #region Methods of [DramaActor]

        [ContextMenu("Execute")]
        public override void SetComponent()
        {
            Emotions = this.GetComponentsInChildren<EmotionBehavior>(true);
            Character = this.GetComponent<UIWidget>();
            UIPlayTween tweenController = DramaHelper.GetTweenController(this.gameObject);
            TweenAlpha alphaTweener = DramaHelper.GetAlphaTweener(this.gameObject, 0, 1, DramaManager.Instance.FadeDuration);

            // One extra slot, because index 0 holds the body's tweener and the emotions follow it
            // at indices 1 and up.
            TweenControllers = new UIPlayTween[Emotions.Length + 1];
            TweenControllers[0] = tweenController;

            AlphaTweeners = new TweenAlpha[Emotions.Length + 1];
            AlphaTweeners[0] = alphaTweener;

            for (int i = 0; i < Emotions.Length; i++)
            {
                Emotions[i].Initiaize();
                // Emotion alpha tweeners are disabled so they don't run until their emotion is
                // switched on.
                Emotions[i].AlphaTweener.enabled = false;
                AlphaTweeners[i + 1] = Emotions[i].AlphaTweener;
                TweenControllers[i + 1] = Emotions[i].TweenController;
            }
        }

        public override void Clear()
        {
            // Deactivates this object and every child, including the emotion overlays.
            Transform[] actors = this.gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; i < actors.Length; i++)
            {
                if (actors[i] != null)
                    actors[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 設定角色整體的表情
        /// </summary>
        public void SetEmotion(EmotionType type, bool useFade, Action emotionChangedCallback)
        {
            bool isContainEmotion = false;
            for (int i = 0; i < Emotions.Length; i++)
            {
                if (Emotions[i].Type != type)
                {
                    Emotions[i].TurnOff(useFade, this);
                }
                else
                {
                    if (emotionChangedCallback != null)
                    {
                        // The callback goes onto the matching emotion's fade-in, so it runs when
                        // that emotion has appeared.
                        Emotions[i].OnFadeInCallback += emotionChangedCallback;
                    }
                    isContainEmotion = true;
                    Emotions[i].TurnOn(useFade, this);
                }
            }

            // 嚴重錯誤，沒有該表情
            if (!isContainEmotion && emotionChangedCallback != null)
            {
                // With no matching emotion nothing would fade in, so the callback is called right
                // away to keep the caller from waiting.
                emotionChangedCallback();
            }
        }

        /// <summary>
        /// 設定誰是講話者
        /// </summary>
        public void SetColorAndDepth(bool isTalker)
        {
            if (isTalker)
            {
                this.SetColor(1.0f);
                this.SetDepth(GetDramaActorDepth(ActorDepthType.Talker));
                return;
            }

            // Worked example, from a counter of 0: the first non-talker gets 1, which is kept, and
            // takes depth 15. The next gets 2, which resets the counter to 0, and takes depth 10.
            // After that the pattern repeats, 15, 10, 15, 10.
            int talkerCount = ++_activeActorCount;
            _activeActorCount = talkerCount > 1 ? 0 : _activeActorCount;
            // Non-talkers are tinted with the configured grey, while the talker stays at full
            // brightness 1.0.
            this.SetColor(DramaManager.Instance.NoneTalkerColor);
            this.SetDepth(GetDramaActorDepth((talkerCount) > 1 ? ActorDepthType.Character : ActorDepthType.SencedActor));
        }

        public void SetCharacterScale()
        {
            float talkerDepth = GetDramaActorDepth(ActorDepthType.Talker);
            // Any character below talker depth 20 (at 10 or 15) is shrunk to 0.9, and the talker
            // stays at full size.
            float scaleSize = this.Character.depth < talkerDepth ? 0.9f : 1f;
            this.Character.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
        } 

        #endregion

        #region Protected methods

        protected override void SetDepth()
        {
            SetDepth(GetDramaActorDepth(ActorDepthType.Character));
        }

        protected override void OnFadeOutFinished()
        {
            // The base runs the queued callbacks first, then the body and overlays are hidden.
            base.OnFadeOutFinished();
            for (int i = 0; i < Emotions.Length; i++)
            {
                Emotions[i].gameObject.SetActive(false);
            }
            this.gameObject.SetActive(false);
        }

        #endregion

        #region Private methods

        void SetDepth(int depth)
        {
            Character.depth = depth;
            for (int i = 0; i < Emotions.Length; i++)
            {
                // Emotions sit one depth above the body so the face draws over it.
                Emotions[i].SetDepth(depth + 1);
            }
        }

        void SetColor(float colorOffset)
        {
            // Sets red, green and blue to the same value to dim or restore the widget while
            // keeping its current alpha.
            Character.color = new Color(colorOffset, colorOffset, colorOffset, Character.alpha);
            for (int i = 0; i < Emotions.Length; i++)
            {
                Emotions[i].SetColor(colorOffset);
            }
        }

        #endregion
    }
}
