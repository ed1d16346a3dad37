/*
 * Runs a scripted tutorial page. TurnOn resets the page's widgets and flags, hides the player info
 * panel and starts a drama group whose callback opens a step window. Confirming that window runs
 * _onAvoidTask, which shows the blocking panel, glow and speech bubble, sends a quest command and
 * subscribes _onHideBtn to the hide-button event. The first hide click starts a coroutine that
 * unsubscribes, waits FinishDelayTime seconds, re-enables chat, sends the quest command again and
 * invokes PageFinish. _avoidTaskFlag and _isFinishDelay stop the task setup and the finish
 * coroutine from starting twice.
 */
using System;
using System.Collections;
using Zenlebex.Framework;
using LitJson;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Object = UnityEngine.Object;

namespace OBDATEC
{
    public class AvoidPage : BaseEventPage
    {
        /// <summary>
        /// Label of the second speech bubble. If it is left unset, TurnOn looks it up under
        /// DialogueBubble_02/Label. Its parent object is the part that gets shown and hidden.
        /// </summary>
        public UILabel DialogueBubble02;
        
        public int DramaID = 91200070;
        /// <summary>
        /// Localization keys for the page title, the step window text and the bubble text.
        /// </summary>
        public string EventTitleID = "90000520-1";
        public string WindowTextID = "90000520-2";
        public string BubbleTextID = "90000520-3";
        /// <summary>
        /// Offset passed to both ResetPlayerPosition and FaceToPosOffset when the drama starts.
        /// </summary>
        public Vector3 TargetOffset = new Vector3(0, 0, 0);
        /// <summary>
        /// Seconds that _onFinishDelay waits between the first hide click and _onFinish.
        /// </summary>
        public float FinishDelayTime = 1.0f;
        
        private int avoidTaskMobID;

        private PanelBlocking _panelBlocking;
        private UISprite glowSprite;
        private bool _uiactiveFlag = false;
        /// <summary>
        /// Stays 0 until the first hide click, then is clamped to 1.
        /// </summary>
        private int _stepState = 0;
        /// <summary>
        /// Time of the last step change. _onHideBtn advances a nonzero step only after more than 5
        /// seconds have passed since this time.
        /// </summary>
        private DateTime _nextStateTime;
        /// <summary>
        /// True from the drama start until the first _onAvoidTask call, so the task setup runs only
        /// once per drama start.
        /// </summary>
        private bool _avoidTaskFlag = false;
        /// <summary>
        /// Set when the finish coroutine starts, so that later clicks cannot start a second one.
        /// </summary>
        private bool _isFinishDelay = false;

        public override void TurnOn()
        {
            base.TurnOn();
            
            if (EventTitle != null)
            {
                // GetComponentInParent searches the label's own GameObject first, so it returns
                // the label's Transform, and this activates the title label's parent object.
                EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
                EventTitle.text = Localization.Get(EventTitleID);
            }

            // The blocking panel, glow and bubble all start hidden here; _onAvoidTask shows them
            // later.
            _panelBlocking = gameObject.GetComponent<PanelBlocking>();
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }
            
            glowSprite = gameObject.transform.FindChild("glow_Sprite").GetComponent<UISprite>();
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }

            if (DialogueBubble02 == null)
            {
                var parent = gameObject.transform.FindChild("DialogueBubble_02");
                if (parent != null)
                {
                    parent = parent.FindChild("Label");
                    if (parent != null)
                    {
                        DialogueBubble02 = parent.GetComponent<UILabel>();
                    }
                }
            }

            if (DialogueBubble02 != null)
            {
                DialogueBubble02.text = Localization.Get(BubbleTextID);
            }
            
            if (DialogueBubble02 != null)
            {
                DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            }
            avoidTaskMobID = BaseData<string, Constant>.Data["TutorialPara"].Value05;

            _uiactiveFlag = true;
            _stepState = 0;
            _avoidTaskFlag = false;
            // The player info panel stays hidden through every stage; _onDisplayStandPainting and
            // _onAvoidTask hide it again.
            UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.PlayerInfo, false, "AvoidPage.TurnOn");

            _nextStateTime = DateTime.Now;

            // Starts the drama at once, so every field above must be set before this call.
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
            
        }

        protected override void _refreshInfo()
        {
            base._refreshInfo();
        }

        private void OnDestroy()
        {
            // Unsubscribes in case the page is destroyed before _onFinishDelay has removed the
            // handler.
            Singleton<UserInputManager>.Instance.UIEvent.RemoveClickHideButtonEvent(_onHideBtn);
        }

        private void _onAvoidTask()
        {
            // Only the first call after _onDisplayStandPainting has an effect; later calls from
            // the step window do nothing.
            if (_avoidTaskFlag)
            {
                _avoidTaskFlag = false;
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
                
                Singleton<EventRegister>.Instance.TriggerTitle(true);
                

                _stepState = 0;

                UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.PlayerInfo, false, "AvoidPage._onAvoidTask");
                UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.Furiosa, true, "AvoidPage._onAvoidTask");
                UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.Chat, true, "AvoidPage._onAvoidTask");
                UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.TargetBar, true, "AvoidPage._onAvoidTask");
                UserInputManager.Instance.UIEvent.UIVisiable((int)UIPanelType.Bulletscreen, true, "AvoidPage._onAvoidTask");
                // Chat is shown but disabled here, and _onFinish is the only place that enables it
                // again.
                UserInputManager.Instance.UIEvent.UIEnable((int)UIPanelType.Chat, false);
                // The same quest command, with task ID 11 and an empty JsonData, is sent here and
                // again in _onFinish.
                var taskIDs = new long[]{11};
                var PassParams = new JsonData();
                MainPlayerInfoComponent.Current.Info.SendRPC((byte) 12,
                    (int) Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, taskIDs, PassParams.ToJson());
                
                // Hide-button clicks drive the finish. The handler is removed in _onFinishDelay or
                // OnDestroy.
                Singleton<UserInputManager>.Instance.UIEvent.AddClickHideButtonEvent(_onHideBtn);
            }
        }
        
        private void _onHideBtn()
        {
            TimeSpan ts = DateTime.Now - _nextStateTime;

            // For example, the first click sees _stepState 0, stamps the time and moves to 1, and
            // the clamp below then starts the coroutine. The 5-second test only matters for a
            // click that arrives with the step already at 1.
            if (_stepState == 0 || ts.TotalSeconds > 5)
            {
                _nextStateTime = DateTime.Now;
                _stepState++;
            }

            if (_stepState >= 1)
            {
                _stepState = 1;
                if (!_isFinishDelay)
                {
                    StartCoroutine(_onFinishDelay());
                }
            }
        }

        private IEnumerator _onFinishDelay()
        {
            _isFinishDelay = true;
            // Unsubscribing before the wait stops further clicks from reaching _onHideBtn during
            // the delay.
            Singleton<UserInputManager>.Instance.UIEvent.RemoveClickHideButtonEvent(_onHideBtn);
            yield return new WaitForSeconds(FinishDelayTime);
            _onFinish();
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
            
            Singleton<EventRegister>.Instance.TriggerTitle(false);
            UserInputManager.Instance.UIEvent.UIVisiable((int) UIPanelType.PlayerInfo, false, "AvoidPage._onDisplayStandPainting");

            DramaManager.DelayTurnOffTime = 0.01f;
            // _stepInfo is passed to SetGroup as a delegate. It opens the step window, whose
            // confirm action is _onAvoidTask.
            DramaManager.Instance.SetGroup(DramaID, _stepInfo, true);

            Singleton<EventRegister>.Instance.ResetPlayerPosition(TargetOffset);
            Singleton<EventRegister>.Instance.FaceToPosOffset(TargetOffset);

            // Arms _onAvoidTask for exactly one run.
            _avoidTaskFlag = true;
        }

        private void _stepInfo()
        {
            UIStepInfo.Instance.Show(Localization.Get(WindowTextID), Localization.Get("188"), _onAvoidTask);
        }

        private void _onFinish()
        {
            UserInputManager.Instance.UIEvent.UIEnable((int)UIPanelType.Chat, true);
            var taskIDs = new long[]{11};
            var PassParams = new JsonData();
            MainPlayerInfoComponent.Current.Info.SendRPC((byte) 12,
                (int) Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, taskIDs, PassParams.ToJson());
            // PageFinish includes PageEnd, added in BaseEventPage.Start, so this call also turns
            // the page off.
            PageFinish();
        }
    }
}
