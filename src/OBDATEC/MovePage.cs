/*
 * Runs a tutorial step in which the player walks to a marked spot. TurnOn sets the title, finds
 * the glow sprite and dialogue label, hides them and plays a drama whose end calls _onMoveTask.
 * That method shows the highlight UI and loads a circle prefab asynchronously; its callback places
 * the MoveTarget at TargetOffset and routes the marker's enter event to _onFinish, which destroys
 * the marker and raises PageFinish. TurnOff hides the UI again and also destroys the marker if one
 * exists.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework;


namespace OBDATEC
{
    public class MovePage : BaseEventPage
    {
        public UILabel DialogueBubble02;

        public int DramaID = 91200040;

        public string EventTitleID = "90000511-1";

        public string BubbleTextID = "90000511-2";

        /// <summary>
        /// Used twice: as the point the player is turned toward by FaceToPos and as the marker's
        /// local position.
        /// </summary>
        public Vector3 TargetOffset = new Vector3(0.8f, 0.2f, -6.5f);

        private PanelBlocking _panelBlocking;
        private UISprite glowSprite;
        private bool _uiactiveFlag;

        private MoveTarget _target;

        public override void TurnOn()
        {
            base.TurnOn();

            if (EventTitle != null)
            {
                EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
                EventTitle.text = Localization.Get(EventTitleID);
            }

            _panelBlocking = this.gameObject.GetComponent<PanelBlocking>();
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }

            glowSprite = gameObject.transform.FindChild("glow_Sprite").GetComponent<UISprite>();
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }

            // The inspector reference wins; otherwise the label is looked up at
            // DialogueBubble_02/Label, and if either step misses, the bubble stays unset and is
            // skipped below.
            if (DialogueBubble02 == null)
            {
                Transform transDialogueBubble = gameObject.transform.FindChild("DialogueBubble_02");

                if (transDialogueBubble != null)
                {
                    transDialogueBubble = transDialogueBubble.FindChild("Label");

                    if (transDialogueBubble != null)
                    {
                        DialogueBubble02 = transDialogueBubble.GetComponent<UILabel>();
                    }
                }
            }

            if (DialogueBubble02 != null)
                DialogueBubble02.text = Localization.Get(BubbleTextID);

            if (DialogueBubble02 != null)
            {
                // The bubble's parent object is hidden, not just the label, so the whole bubble
                // stays off until _onMoveTask.
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }


            _uiactiveFlag = true;
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "MovePage.TurnOn");

            _onDisplayStandPainting();
        }

        public override void TurnOff()
        {
            base.TurnOff();
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }

            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }

            if (DialogueBubble02 != null)
            {
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }

            if (_uiactiveFlag)
            {
                _uiactiveFlag = false;
            }

            // Removes a marker left over when the page is turned off before the player reaches it.
            if (_target != null)
            {
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_target.gameObject, false);
            }

        }

        protected override void _refreshInfo()
        {
            base._refreshInfo();
        }

        /// <summary>
        /// Runs as the drama's completion callback and is the only path that creates the marker.
        /// </summary>
        private void _onMoveTask()
        {
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(true);
            }

            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(true);
            }

            if (DialogueBubble02 != null)
            {
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(true);
            }

            Singleton<EventRegister>.Instance.TriggerTitle.Invoke(true);

            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "MovePage._onMoveTask.1");
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(3, true, "MovePage._onMoveTask.2");

            _createTarget();
        }

        private void _onDisplayStandPainting()
        {
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }

            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }

            if (DialogueBubble02 != null)
            {
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }

            Singleton<EventRegister>.Instance.TriggerTitle.Invoke(false);

            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "MovePage._onDisplayStandPainting");

            DramaManager.DelayTurnOffTime = 0.01f;
            // _onMoveTask is passed as the completion callback; FaceToPos below is called right
            // after SetGroup returns.
            DramaManager.Instance.SetGroup(DramaID, _onMoveTask, true);

            Singleton<EventRegister>.Instance.FaceToPos(TargetOffset);
        }


        private void _createTarget()
        {
            // The prefab loads in a coroutine, so _target stays null until _createTargetCallBack
            // runs; a TurnOff or _onFinish before then finds nothing to destroy.
            StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, _createTargetCallBack, "ResourcesAB/Tutorial/TutorialMoveCircle", "SceneRoot", true));
        }

        private void _createTargetCallBack(GameObject callBackObj, List<System.Object> paraObj)
        {
            if (callBackObj != null)
            {
                _target = callBackObj.GetComponent<MoveTarget>();
                if (_target != null)
                {
                    _target.SetPosition(TargetOffset);
                    // Assignment replaces the marker's default no-op handler, so entering the
                    // marker ends this page.
                    _target.OnEnterCallBack = _onFinish;
                }
            }
        }

        private void _onFinish()
        {
            // The marker is destroyed before PageFinish so it does not outlive the finished step.
            if (_target != null)
            {
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_target.gameObject, false);
            }

            PageFinish.Invoke();
        }

    }
}
