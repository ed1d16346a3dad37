/*
 * Runs the camera view tutorial step. TurnOn hides the HUD and plays a drama group whose callback
 * opens a step window, and that window's button starts the task in _onViewChangeTask. The task
 * registers _onUpdateAxis with the camera mediator and shows UILeft. The handler sums axis input
 * and needs a swing to -10 on x, then a swing back to +10, swapping the UILeft and UIRight hints
 * at each stage. The next axis event after the second swing unregisters the handler and ends the
 * page through PageFinish; OnGlowBackClick also ends the page, after moving the camera.
 */
using Zenlebex.Framework;
using Zenlebex.WB;
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// 900200-3 視角改變
    /// </summary>
    public class ViewChangePage : BaseEventPage
    {
        /// <summary>
        /// Direction hints; both are used without null checks, so they must be assigned.
        /// </summary>
        public UISprite UILeft;
        public UISprite UIRight;
        /// <summary>
        /// Drama group played before the step window appears.
        /// </summary>
        public int DramaID = 91200020;
        public string EventTitleID = "90000506-1";
        public string EventBackTitleID = "90000506-1";
        public string WindowTextID = "90000506-2";

        private PanelBlocking _panelBlocking;
        private UISprite glowSprite;
        private UISprite glowSpriteBack;
        /// <summary>
        /// Running sum of camera axis input since the last stage change. Only x is tested, and the
        /// whole sum is zeroed at each stage change.
        /// </summary>
        private Vector2 _axisTotal;
        private bool _uiactiveFlag = false;
        /// <summary>
        /// 0 waits for a left swing, 1 waits for a right swing, and 2 finishes on the next event.
        /// </summary>
        private int _stepState = 0;

        public override void TurnOn()
        {
            base.TurnOn();
            if (EventTitle != null)
            {
                EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
                EventTitle.text = Localization.Get(EventTitleID);
            }
            _panelBlocking = gameObject.GetComponent<PanelBlocking>();
            if (_panelBlocking != null)
            {
                _panelBlocking.SetUpPanels();
                _panelBlocking.SetPanelActive(false);
            }
            glowSprite = gameObject.transform.FindChild("glow_Sprite").GetComponent<UISprite>();
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }
            // As with glow_Sprite, the glow_SpriteBack child must exist; only a missing UISprite
            // is covered.
            glowSpriteBack = gameObject.transform.FindChild("glow_SpriteBack").GetComponent<UISprite>();
            if (glowSpriteBack != null)
            {
                glowSpriteBack.gameObject.SetActive(false);
            }
            _axisTotal = Vector2.zero;
            _uiactiveFlag = true;
            _stepState = 0;
            UILeft.gameObject.SetActive(false);
            UIRight.gameObject.SetActive(false);
            UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.Whole, false, "ViewChangePage.TurnOn");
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
            if (glowSpriteBack != null)
            {
                glowSpriteBack.gameObject.SetActive(false);
            }
            if (_uiactiveFlag)
            {
                _uiactiveFlag = false;
            }
            UILeft.gameObject.SetActive(false);
            UIRight.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the current click object and sends the camera back behind the player, then ends
        /// the page.
        /// </summary>
        public void OnGlowBackClick()
        {
            UserInputManager.Instance.ClickObject.RemoveClickObject();
            UserInputManager.Instance.CameraMediator.BackBehind();
            _onFinish();
        }

        protected override void _refreshInfo()
        {
            base._refreshInfo();
        }

        /// <summary>
        /// Removes the axis handler in case the page is destroyed while the task is still
        /// listening.
        /// </summary>
        void OnDestroy()
        {
            UserInputManager.Instance.CameraMediator.RemoveAxisEvent(_onUpdateAxis);
        }

        /// <summary>
        /// Trace from state 0 with x deltas +15, -12, -9: the sum becomes 15 clamped to 10, then
        /// -2, then -11. That reaches -10, so the sum resets, the state becomes 1 and UIRight
        /// shows. Deltas of +4 and +6 then reach 10, the state becomes 2 and UILeft shows. The next
        /// event of any size finishes.
        /// </summary>
        private void _onUpdateAxis(Vector2 axis)
        {
            _axisTotal = _axisTotal + axis;
            // Checked first, so the finishing event's own axis value is never evaluated.
            if (_stepState >= 2)
            {
                _stepState = 2;
                UserInputManager.Instance.CameraMediator.RemoveAxisEvent(_onUpdateAxis);
                UILeft.gameObject.SetActive(false);
                UIRight.gameObject.SetActive(false);
                _onFinish();
            }
            else if (_stepState % 2 == 0)
            {
                // Clamping the wrong-way side at 10 caps any backtrack: from there, at most 20
                // units to the left are needed.
                if (_axisTotal.x >= 10f)
                {
                    _axisTotal.x = 10f;
                }
                if (_axisTotal.x <= -10f)
                {
                    _axisTotal = Vector2.zero;
                    _stepState++;
                    UILeft.gameObject.SetActive(false);
                    UIRight.gameObject.SetActive(true);

                }
            }
            else if (_stepState % 2 == 1)
            {
                // Mirror of the left stage: the wrong-way side is clamped at -10, so at most 20
                // units to the right are needed.
                if (_axisTotal.x <= -10f)
                {
                    _axisTotal.x = -10f;
                }
                if (_axisTotal.x >= 10f)
                {
                    _axisTotal = Vector2.zero;
                    _stepState++;
                    UILeft.gameObject.SetActive(true);
                    UIRight.gameObject.SetActive(false);


                }
            }
        }

        /// <summary>
        /// Step-window callback. It shows the blocking panel and glow, shows the title again,
        /// starts listening for axis input, and resets to stage 0 with the left hint shown.
        /// </summary>
        private void _onViewChangeTask()
        {
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(true);
            }
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(true);
            }
            if (glowSpriteBack != null)
            {
                glowSpriteBack.gameObject.SetActive(false);
            }
            EventRegister.Instance.TriggerTitle.Invoke(true);
            UserInputManager.Instance.CameraMediator.AddAxisEvent(_onUpdateAxis);
            _axisTotal = Vector2.zero;
            _uiactiveFlag = true;
            _stepState = 0;
            UILeft.gameObject.SetActive(true);
            UIRight.gameObject.SetActive(false);
            UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.Whole, false, "ViewChangePage._onViewChangeTask");
        }
        /// <summary>
        /// 開啟立繪
        /// </summary>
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
            if (glowSpriteBack != null)
            {
                glowSpriteBack.gameObject.SetActive(false);
            }
            // Hides the title, sets a short DelayTurnOffTime, then plays DramaID with _stepInfo as
            // its callback.
            EventRegister.Instance.TriggerTitle.Invoke(false);
            UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.Whole, false, "ViewChangePage._onDisplayStandPainting");
            DramaManager.DelayTurnOffTime = 0.01f;
            DramaManager.Instance.SetGroup(DramaID, _stepInfo, true);
        }

        private void _onViewFinish()
        {
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }
            if (glowSprite != null)
            {
                glowSprite.gameObject.SetActive(false);
            }
            if (glowSpriteBack != null)
            {
                glowSpriteBack.gameObject.SetActive(true);
            }
            if (EventTitle != null)
            {
                EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
                EventTitle.text = Localization.Get(EventBackTitleID);
            }
            EventRegister.Instance.TriggerTitle.Invoke(true);
            _axisTotal = Vector2.zero;
            _uiactiveFlag = true;
            UILeft.gameObject.SetActive(false);
            UIRight.gameObject.SetActive(false);
            UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.Whole, false, "ViewChangePage._onViewFinish");
            UserInputManager.Instance.UIEvent.UIVisiable((int)GUIStatus.HUDText, true, "ViewChangePage._onViewFinish");
        }

        /// <summary>
        /// The window button, with text key 188, leads to _onViewChangeTask.
        /// </summary>
        private void _stepInfo()
        {
            UIStepInfo.Instance.Show(Localization.Get(WindowTextID), Localization.Get("188"), _onViewChangeTask);
        }
        private void _onFinish()
        {
            PageFinish();
        }
    }
}
