/*
 * Turns raw touch events from the shared touch mediator into camera input. One-finger drags
 * rotate, two-finger pinches zoom and single NGUI touches drive a separate axis. A short tap
 * selects the touched character, and two short taps close together call BackBehind on the camera
 * mediator. The four handlers are registered once while enabled, guarded by _activeFlag, and
 * removed on disable or destroy. BeganHandler stores the press times, pinch distance and NGUI
 * position that MovedHandler and EndedHandler compare against, and the reset methods zero the
 * camera values when a gesture ends or is cancelled.
 */
using Zenlebex.Framework;
using System;
using System.Collections.Generic;
using TouchScript;
using OBDATEC;
using UnityEngine;
using ClientPlugin = OBDATEC.ClientPlugin;
using Common = OBDATEC.Common;

namespace Zenlebex.Framework
{
    [AddComponentMenu("Zenlebex/Camera/Touch Script Camera Controller")]
    public class TouchScriptController : MonoBehaviour
    {
        /// <summary>
        /// Both mediators are taken from UserInputManager when the handlers are registered, and
        /// every gesture method writes its output to one of them.
        /// </summary>
        private ICameraMediator _cameraMediator;
        private IClickObjectMeditaor _clickObjectMediator;
        /// <summary>
        /// Last NGUI touch position. UpdateAxisNGUI measures each move against it and then replaces
        /// it.
        /// </summary>
        private Vector2 _prevNGUIPosition = Vector2.zero;
        /// <summary>
        /// Finger distance at the last pinch step. Values under 0.01, including the 0 set by
        /// ResetZoom, mean no baseline exists yet.
        /// </summary>
        private float _prevDist = 0.0f;
        /// <summary>
        /// Time of the last one-finger press. A release more than 1 second after it drops any
        /// pending double tap.
        /// </summary>
        private float _buttonDownPhaseStart = -1;
        /// <summary>
        /// Release time of the first tap of a possible double tap, or -1 when none is pending.
        /// </summary>
        private float _doubleClickPhaseStart = -1;
        /// <summary>
        /// True while the four touch handlers are registered, so Start and OnEnable never add them
        /// twice.
        /// </summary>
        private bool _activeFlag = false;
        /// <summary>
        /// Release position of the pending first tap.
        /// </summary>
        private Vector3 _posi = Vector3.zero;
        /// <summary>
        /// Compared against a squared distance, so the two taps must land less than 1 unit apart.
        /// </summary>
        private float _doubleClickMinDist = 1;
        /// <summary>
        /// Press time that CheckTouchAnyObject uses to treat releases within 0.2 seconds as taps.
        /// </summary>
        private float _clickPhaseStart = -1;

        /// <summary>
        /// Multiplier from touch delta to camera axis. Start replaces it with CameraTurnSpeed's
        /// Value01 divided by 10000, so a Value01 of 800 becomes 0.08.
        /// </summary>
        public float Speed = 0.08f;

        private enum Gestures
        {
            CameraRotation = 1,
            CameraZoom = 2
        }

        #region unity function
        private void Start()
        {
            // Unity calls OnEnable before Start, so this block usually finds the handlers already
            // registered and is skipped.
            if (!_activeFlag)
            {
                Singleton<UserInputManager>.Instance.TouchScriptMediator.AddBegan(BeganHandler);
                Singleton<UserInputManager>.Instance.TouchScriptMediator.AddMoved(MovedHandler);
                Singleton<UserInputManager>.Instance.TouchScriptMediator.AddEnded(EndedHandler);
                Singleton<UserInputManager>.Instance.TouchScriptMediator.AddCancelled(CancelledHandler);

                _cameraMediator = Singleton<UserInputManager>.Instance.CameraMediator;
                _clickObjectMediator = Singleton<UserInputManager>.Instance.ClickObject;
                _activeFlag = true;
            }

            if (OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data.ContainsKey("CameraTurnSpeed"))
            {
                Speed = OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["CameraTurnSpeed"].Value01 / 10000f;
            }    
        }

        private void OnEnable()
        {
            if (!_activeFlag)
            {
                Singleton<UserInputManager>.Instance.TouchScriptMediator.AddBegan(BeganHandler);
                Singleton<UserInputManager>.Instance.TouchScriptMediator.AddMoved(MovedHandler);
                Singleton<UserInputManager>.Instance.TouchScriptMediator.AddEnded(EndedHandler);
                Singleton<UserInputManager>.Instance.TouchScriptMediator.AddCancelled(CancelledHandler);

                _cameraMediator = Singleton<UserInputManager>.Instance.CameraMediator;
                _clickObjectMediator = Singleton<UserInputManager>.Instance.ClickObject;
                _activeFlag = true;
            }

        }

        private void OnDisable()
        {
            // Unregisters only when registered, and clears the flag so a later OnEnable registers
            // again.
            if (_activeFlag)
            {
                if (Singleton<UserInputManager>.IsExistInstance)
                {
                    Singleton<UserInputManager>.Instance.TouchScriptMediator.RemoveBegan(BeganHandler);
                    Singleton<UserInputManager>.Instance.TouchScriptMediator.RemoveMoved(MovedHandler);
                    Singleton<UserInputManager>.Instance.TouchScriptMediator.RemoveEnded(EndedHandler);
                    Singleton<UserInputManager>.Instance.TouchScriptMediator.RemoveCancelled(CancelledHandler);
                }
                _activeFlag = false;
            }
        }

        private void OnDestroy()
        {
            // Unregisters whatever the state of _activeFlag, checking only that the manager still
            // exists.
            if (Singleton<UserInputManager>.IsExistInstance)
            {
                Singleton<UserInputManager>.Instance.TouchScriptMediator.RemoveBegan(BeganHandler);
                Singleton<UserInputManager>.Instance.TouchScriptMediator.RemoveMoved(MovedHandler);
                Singleton<UserInputManager>.Instance.TouchScriptMediator.RemoveEnded(EndedHandler);
                Singleton<UserInputManager>.Instance.TouchScriptMediator.RemoveCancelled(CancelledHandler);
            }
        }
        #endregion

        #region Touch handler
        /// <summary>
        /// With exactly one touch, both press timers are stamped; with exactly two, the pinch
        /// baseline is stored. Other counts record nothing.
        /// </summary>
        private void BeganHandler(object sender, EventArgs args)
        {
            BaseTouchScriptMeditaor manager = sender as BaseTouchScriptMeditaor;
            IList<ITouch> touches = manager.Touches;
            IList<ITouch> uiTouches = manager.TouchesNGUI;
            switch (touches.Count)
            {
                case 1:
                    _buttonDownPhaseStart = Time.timeSinceLevelLoad;
                    _clickPhaseStart = Time.timeSinceLevelLoad;
                    break;

                case 2:
                    _prevDist = Vector2.Distance(touches[0].Position, touches[1].Position);
                    break;
            }

            // NGUI touches are counted separately from scene touches, so the same event can also
            // seed the UI baseline.
            switch (uiTouches.Count)
            {
                case 1:
                    _prevNGUIPosition = uiTouches[0].Position;
                    break;
            }
        }

        private void MovedHandler(object sender, EventArgs args)
        {
            BaseTouchScriptMeditaor manager = sender as BaseTouchScriptMeditaor;
            IList<ITouch> touches = manager.Touches;
            IList<ITouch> uiTouches = manager.TouchesNGUI;

            // One finger rotates and two fingers zoom; three or more fingers are ignored.
            switch (touches.Count)
            {
                case 1:
                    UpdateAxis(touches[0]);
                    break;

                case 2:
                    UpdateZoom(touches[0], touches[1]);
                    break;
            }

            switch (uiTouches.Count)
            {
                case 1:
                    UpdateAxisNGUI(uiTouches[0].Position);
                    break;
            }
        }

        private void EndedHandler(object sender, EventArgs args)
        {
            BaseTouchScriptMeditaor manager = sender as BaseTouchScriptMeditaor;
            IList<ITouch> touches = manager.Touches;
            // With one touch reported, the release is checked as a tap for selection, then as part
            // of a double tap, and the drag axis is zeroed. With two touches, zoom stops.
            switch (touches.Count)
            {
                case 1:
                    CheckTouchAnyObject();
                    CheckBackBehindState(touches[0].Position);
                    ResetAxis();
                    break;

                case 2:
                    ResetZoom();
                    break;
            }

            IList<ITouch> uiTouches = manager.TouchesNGUI;
            switch (uiTouches.Count)
            {
                case 1:
                    ResetAxisNGUI();
                    break;
            }
        }

        /// <summary>
        /// A cancel clears every camera value and both baselines, so no drag or zoom carries on
        /// after the gesture is lost.
        /// </summary>
        private void CancelledHandler(object sender, EventArgs args)
        {
            ResetAxis();
            ResetAxisNGUI();
            ResetZoom();
        }
        #endregion

        #region Gestures Trigger
        /// <summary>
        /// Sends only the direction of the pinch, not its size. With a baseline of 100, a new
        /// distance of 110 gives a ratio of 1.1 and Zoom 1, while 90 gives 0.9 and Zoom -1.
        /// </summary>
        private void UpdateZoom(ITouch touch1, ITouch touch2)
        {
            float status = 0.0f;
            float dist = Vector2.Distance(touch1.Position, touch2.Position);
            // There is no baseline yet, as right after ResetZoom, so this step only records the
            // distance.
            if (_prevDist < 0.01f)
            {
                _prevDist = Vector2.Distance(touch1.Position, touch2.Position);
                return;
            }

            float moveDist = dist / _prevDist;
            // A ratio within 0.00001 of 1 counts as no movement, so the baseline is refreshed
            // without sending a zoom.
            if ((Math.Abs(moveDist - 1.0f) < 0.00001))
            {
                _prevDist = Vector2.Distance(touch1.Position, touch2.Position);
                return;
            }

            status = moveDist > 1 ? 1.0f : -1.0f;
            _cameraMediator.Zoom = status;

            _prevDist = Vector2.Distance(touch1.Position, touch2.Position);
        }

        private void UpdateAxis(ITouch touch1)
        {
            // Previous minus current, so the axis points against the drag. Moving from (100, 50)
            // to (110, 50) gives (-10, 0), which times 0.08 becomes (-0.8, 0).
            Vector2 cur = touch1.PreviousPosition - touch1.Position;

            // Marks that the player has taken over the camera once a one-finger drag happens.
            if (AvatarHelper.Instance.OnplayerControllCamera == false)
            {
                AvatarHelper.Instance.OnplayerControllCamera = true;
            }

            _cameraMediator.Axis = cur * Speed;
        }

        private void UpdateAxisNGUI(Vector2 current)
        {
            // Unlike UpdateAxis, the delta is measured against the stored _prevNGUIPosition, which
            // BeganHandler seeds and ResetAxisNGUI sets back to zero.
            Vector2 cur = _prevNGUIPosition - current;
            _cameraMediator.AxisNGUI = cur * Speed;
            _prevNGUIPosition = current;
        }
        

        private void ResetZoom()
        {
            _prevDist = 0.0f;
            _cameraMediator.Zoom = 0.0f;
        }

        private void ResetAxis()
        {
            _cameraMediator.Axis = Vector2.zero;
        }

        private void ResetAxisNGUI()
        {
            _prevNGUIPosition = Vector2.zero;
            _cameraMediator.AxisNGUI = Vector2.zero;
        }

        private void CheckTouchAnyObject()
        {
            // Only a release within 0.2 seconds of the press counts as a tap; a longer press
            // leaves the selection unchanged.
            if (Time.timeSinceLevelLoad - _clickPhaseStart < 0.2f)
            {
                RaycastHit rch;

                // The ray starts from Input.mousePosition rather than from the touch, through
                // Camera.main or, failing that, the intro controller's main camera.
                Vector3 pos = Input.mousePosition;
                Ray ray = new Ray();
                if (Camera.main != null)
                {
                    ray = Camera.main.ScreenPointToRay(pos);
                }
                else if (IntroCameraController.Instance.MainCamera != null)
                {
                    ray = IntroCameraController.Instance.MainCamera.ScreenPointToRay(pos);
                }

                Physics.Raycast(ray, out rch);

                // The bool returned by Raycast is not read; a null collider here is treated as a
                // miss.
                if (rch.collider != null)
                {
                    PlayerInfoComponent com = rch.collider.gameObject.GetComponent<PlayerInfoComponent>();
                    if (com != null)
                    {
                        #region 被引導需點擊的物件
                        if (Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.PVP)//多人遊戲裡
                        {
                            OBDATEC.ClientPlugin.PlayerInfo pInfo = com.Info as OBDATEC.ClientPlugin.PlayerInfo;
                            if (pInfo != null)
                            {
                                // An opponent is selected only once its CanBeTargetTime has
                                // passed, and before that the selection is cleared. Tapping a
                                // teammate sends nothing, so the current selection stays.
                                if (MainPlayerInfoComponent.Current.PlayerInfo.TeamData == null ||
                                    !MainPlayerInfoComponent.Current.PlayerInfo.TeamData.MemberList.Contains(pInfo.PlayerName))
                                {
                                    if (DateTime.Now < pInfo.ActorInfo.CanBeTargetTime)
                                    {
                                        _clickObjectMediator.ClickObject(null);
                                    }
                                    else
                                    {
                                        _clickObjectMediator.ClickObject(rch.collider.gameObject);
                                    }
                                }
                            }
                            else
                            {
                                // In PVP, a PlayerInfoComponent whose info is not a PlayerInfo
                                // clears the selection.
                                _clickObjectMediator.ClickObject(null);
                            }
                        }
                        else//劇情中
                        {
                            // Outside PVP only mobs can be selected, under the same
                            // CanBeTargetTime gate; any other info clears the selection.
                            OBDATEC.ClientPlugin.MobInfo mInfo = com.Info as OBDATEC.ClientPlugin.MobInfo;
                            if (mInfo != null)
                            {
                                if (DateTime.Now < mInfo.ActorInfo.CanBeTargetTime)
                                {
                                    _clickObjectMediator.ClickObject(null);
                                }
                                else
                                {
                                    _clickObjectMediator.ClickObject(rch.collider.gameObject);
                                }
                            }
                            else
                            {
                                _clickObjectMediator.ClickObject(null);
                            }
                        }                
                        #endregion
                    }
                    else
                    {
                        // Touching an object without a PlayerInfoComponent, or hitting nothing,
                        // clears the selection.
                        _clickObjectMediator.ClickObject(null);
                    }
                }
                else
                {
                    _clickObjectMediator.ClickObject(null);
                }
            }
        }

        /// <summary>
        /// A press held over 1 second drops any pending tap. A release within 0.2 seconds of the
        /// pending one and less than 1 unit away calls BackBehind, and any other release becomes
        /// the new pending tap. Taps ending at 5.00 s on (200, 300) and 5.15 s on (200.5, 300) give
        /// a squared distance of 0.25, so BackBehind runs.
        /// </summary>
        private void CheckBackBehindState(Vector3 posi)
        {
            if (Time.timeSinceLevelLoad - _buttonDownPhaseStart > 1.0f)
            {
                _posi = Vector3.zero;
                _doubleClickPhaseStart = -1;
            }
            else if (Time.timeSinceLevelLoad - _doubleClickPhaseStart < 0.2f)
            {
                // The pending tap is cleared whether or not the distance matches, so a third quick
                // tap starts a new pair instead of chaining.
                _doubleClickPhaseStart = -1;

                if ((posi - _posi).sqrMagnitude < _doubleClickMinDist)
                {
                    _cameraMediator.BackBehind();
                }

                _posi = Vector3.zero;
            }
            else
            {
                _posi = posi;
                _doubleClickPhaseStart = Time.timeSinceLevelLoad;
            }
        }
        #endregion
    }
}
