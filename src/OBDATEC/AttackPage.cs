/*
 * Runs one tutorial page. TurnOn wires up and hides its UI pieces, then _onDisplayStandPainting
 * starts a drama group whose callback is _onAttackTask. _onAttackTask reveals the glow and speech
 * bubble, sends a Quest misc-command RPC for TutorialAttackTask, and subscribes _changeSGC to the
 * user state's SG change event. _changeSGC turns the reported cur/max into a progress fraction;
 * once that reaches 1, _onFinish sends the same RPC, unsubscribes and raises PageFinish.
 * _attackTaskFlag gates _onAttackTask so its body runs once for each _onDisplayStandPainting call.
 */
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using LitJson;

namespace OBDATEC
{
    public class AttackPage : BaseEventPage
    {
        /// <summary>
        /// Can be assigned in the inspector; when it is left null, TurnOn looks for it under
        /// DialogueBubble_02/Label.
        /// </summary>
        public UILabel DialogueBubble02 = null;

        public int DramaID = 91200060;
        public string EventTitleID = "90000516-1";
        public string BubbleTextID = "90000516-2";
        public Vector3 TargetOffset = new Vector3(0,0,0);

        /// <summary>
        /// Set in TurnOn from the Value04 field of the TutorialPara constant entry.
        /// </summary>
        int attackTaskMobID = 0;

        PanelBlocking _panelBlocking = null;
        UISprite glowSprite = null;

        bool _uiactiveFlag;
        /// <summary>
        /// Progress fraction written by _changeSGC and kept in 0..1. It is reset to 0 when the page
        /// turns on and again when the attack step starts.
        /// </summary>
        float _stepState;
        /// <summary>
        /// True from _onDisplayStandPainting until the first _onAttackTask call. _onAttackTask
        /// clears it, so later calls do nothing.
        /// </summary>
        bool _attackTaskFlag;

        public override void TurnOn()
        {
            base.TurnOn();
            
            if (EventTitle != null)
            {
                // GetComponentInParent also checks the object itself, so it returns the label's
                // own Transform, and .parent activates the label's parent container.
                EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
                EventTitle.text = Localization.Get(EventTitleID);
            }

            _panelBlocking = this.gameObject.GetComponent<PanelBlocking>();
            if (_panelBlocking != null) _panelBlocking.SetPanelActive(false);

            // The glow starts hidden here, and only _onAttackTask shows it.
            glowSprite = this.gameObject.transform.FindChild("glow_Sprite").GetComponent<UISprite>();
            if (glowSprite != null) glowSprite.gameObject.SetActive(false);

            if (DialogueBubble02 == null)
            {
                Transform _tempTransform = this.gameObject.transform.FindChild("DialogueBubble_02");
                if (_tempTransform != null)
                {
                    _tempTransform = _tempTransform.FindChild("Label");
                    if (_tempTransform != null)
                    {
                        DialogueBubble02 = _tempTransform.GetComponent<UILabel>();
                    }
                }
            }

            if (DialogueBubble02 != null)
            {
                DialogueBubble02.text = Localization.Get(BubbleTextID);
            }

            // Hides the bubble's parent object rather than the label, so the whole bubble
            // container stays off until _onAttackTask.
            if (DialogueBubble02 != null) DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);

            attackTaskMobID = BaseData<string, Constant>.Data["TutorialPara"].Value04;

            // 隱藏畫面
            _uiactiveFlag = true;

            _stepState = 0;

            _attackTaskFlag = false;

            // Type 0 is the visibility type that PartyController.OnUIVisible reacts to; the last
            // argument names the caller.
            Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "AttackPage.TurnOn");

            _onDisplayStandPainting();
        }

        public override void TurnOff()
        {
            base.TurnOff();
            if (_panelBlocking != null) _panelBlocking.SetPanelActive(false);
            if (glowSprite != null) glowSprite.gameObject.SetActive(false);
            if (DialogueBubble02 != null) DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);

            if (_uiactiveFlag)
            {
                _uiactiveFlag = false;
            }
        }

        protected override void _refreshInfo()
        {
            base._refreshInfo();
        }

        void OnDestroy()
        {
            // Drops the SG change subscription in case the page is destroyed before _onFinish
            // removes it.
            Singleton<Zenlebex.Framework.UserInputManager>.Instance.UserState.RemoveSGChangeEvent(_changeSGC);
        }

        void _onAttackTask()
        {
            // Makes the step run once: the flag is cleared first, so a second callback does
            // nothing until _onDisplayStandPainting sets the flag again.
            if (_attackTaskFlag)
            {
                _attackTaskFlag = false;

                // 禁用panel
                if (_panelBlocking != null) _panelBlocking.SetPanelActive(true);

                // 開啟glowSprite
                if (glowSprite != null) glowSprite.gameObject.SetActive(true);

                // 開啟Label
                if (DialogueBubble02 != null) DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(true);

                // 關閉標題與關閉按鈕
                Singleton<EventRegister>.Instance.TriggerTitle.Invoke(true);

                _stepState = 0;

                // 終止隱藏畫面
                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "AttackPage._onAttackTask.1");

                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(3, true, "AttackPage._onAttackTask.2");

                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(5, true, "AttackPage._onAttackTask.3");

                // 開啟Event狀態
                long[] _keyList = { (int)MissionStateIndex.TutorialAttackTask };
                JsonData _text = new JsonData();
                // Sends the Quest misc command with TutorialAttackTask, widened to long, as the
                // only key and a fresh JsonData as payload. After this, _changeSGC is subscribed
                // to track progress, and _onFinish later sends the identical call.
                MainPlayerInfoComponent.Current.Info.SendRPC((byte)Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, _keyList, _text.ToJson());

                // 記錄敵人Map物件變動的Event
                Singleton<UserInputManager>.Instance.UserState.AddSGChangeEvent(_changeSGC);
            }
        }

        void _onDisplayStandPainting()
        {
            if (_panelBlocking != null) _panelBlocking.SetPanelActive(false);
            if (glowSprite != null) glowSprite.gameObject.SetActive(false);
            if (DialogueBubble02 != null) DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
            Singleton<EventRegister>.Instance.TriggerTitle.Invoke(false);

            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "AttackPage._onDisplayStandPainting");

            // 延遲秒數閥值歸零
            DramaManager.DelayTurnOffTime = 0.01f;

            // 立繪對話劇情(若correspond為-1則不顯示立繪)
            DramaManager.Instance.SetGroup(DramaID, _onAttackTask, true);

            // Player position and facing both use the same TargetOffset, applied after the drama
            // group is queued with _onAttackTask as its callback.
            Singleton<EventRegister>.Instance.ResetPlayerPosition(TargetOffset);

            Singleton<EventRegister>.Instance.FaceToPosOffset(TargetOffset);

            // Arms _onAttackTask so its body runs on its next call.
            _attackTaskFlag = true;
        }

        void _onFinish()
        {
            long[] _keyList = { (int)MissionStateIndex.TutorialAttackTask };

            JsonData _text = new JsonData();

            // Same payload as the call in _onAttackTask: TutorialAttackTask as the only key and a
            // new JsonData.
            MainPlayerInfoComponent.Current.Info.SendRPC((byte)Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, _keyList, _text.ToJson());

            // 關閉Event
            Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(_changeSGC);

            // Raised last, after the progress handler has been removed.
            PageFinish.Invoke();
        }

        void _changeSGC(int cur, int max)
        {
            // Float division avoids integer truncation: cur 3 with max 5 gives 0.6, while cur 5 or
            // more gives at least 1, which is clamped to 1 and finishes the page. With max 0, a
            // positive cur gives infinity and finishes, while cur 0 gives NaN and does not.
            _stepState = (float)cur / max;
            if (_stepState >= 1)
            {
                _stepState = 1;
                _onFinish();
            }
        }
    }
}
