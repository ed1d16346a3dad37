/*
 * Runs scripted tutorial moments from a singleton component. TriggerStart hides the UI, turns off
 * UIEvent, marks the state as Tutorial and loads the event controller prefab asynchronously; when
 * the prefab is ready, its callback fires TriggerTutorialStart. FaceToMob waits for a mob to
 * appear, turns the main player toward it, then runs a chain of camera coroutines: several
 * BackBehind calls, then zoom steps, then axis steps, with each stage starting the next when it
 * ends. The public Action fields start as empty lambdas so callers can invoke them without null
 * checks. ResetPlayerPosition sends the server a move request packed as scaled integers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Zenlebex.Framework;
using LitJson;
using OBDATEC.Protocol;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC {
    public class EventRegister : Zenlebex.Framework.Singleton<EventRegister> {
        //在这里注册和收集一些固定的Event响应函数
        #region Res And event
        public int ZoomInOffset = 0;
        public int UpOffset = 5;
        public int RightOffset = 5;
        /// <summary>
        /// Number of BackBehind calls in the first camera stage, 0.25 s apart. The stage receives
        /// it as a parameter and counts that copy down, so the field stays 3 for the next run.
        /// </summary>
        int _backBehindCountBack = 3;
        int _backBehindCountAxis = 20;
        /// <summary>
        /// Base step counts for the zoom and axis stages, before they are divided by ZoomGap and
        /// AxisGap. With both gaps at 1, each stage makes 20 steps.
        /// </summary>
        int _backBehindCountZoom = 20;
        /// <summary>
        /// Wait between zoom and axis steps. WaitForSeconds resumes no earlier than the next frame,
        /// so in practice each step takes about one frame.
        /// </summary>
        float _backBehindGapTime = 0.002f;
        //not zero make sure the warning
        public float ZoomGap = 1f;
        /// <summary>
        /// Like ZoomGap, it divides the step count and also scales each step. At 2, the 20 downward
        /// axis steps become (int)(20 / 2) = 10, each twice as large.
        /// </summary>
        public float AxisGap = 1f;

        public enum EventState {
            idle,
            Tutorial,
        }

        #region cache queue
        //Use lambda to make sure the temp val
        //has queue for lambda chain action

        //level 1: now not used
        public System.Action<int> TriggerEvent = (progressID) => { };
        //now not used
        public System.Action<int> TriggerNextID = (preProgressID) => { };
        /// <summary>
        /// Awake resets this and the other trigger Actions to empty lambdas. DialogInterActiveCheck
        /// is not reset there.
        /// </summary>
        public System.Action TriggerNext = () => { };

        //level 2
        //now not used
        public System.Action<bool> TriggerFinish = (flag) => { };
        public System.Action TriggerTutorialStart = () => { };
        //effect progress panel,not used,for control title panel
        public System.Action<bool> TriggerTitle = (flag) => { };

        //level 3
        //Dialog Interactive Check
        public System.Action<int> DialogInterActiveCheck = (mobActorEntityID) => { };
        #endregion
        #region Public Methold
        /// <summary>
        /// Set to idle in Awake and to Tutorial in TriggerStart. The Tutorial branch is the only
        /// one TriggerStart handles; any other state does nothing.
        /// </summary>
        private EventState _registerState;

        public EventState RegisterState {
            get { return _registerState; }
            set { _registerState = value; }
        }

        public void TriggerStart(EventState state) {
            if (state == EventState.Tutorial) {
                UserInputManager.Instance.UIEvent.UIVisiable(0, false, "EventRegister.TriggerStart");
                UserInputManager.Instance.UIEvent.IsActive = false;
                EventRegister.Instance.RegisterState = EventState.Tutorial;
                StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, _triggerStart,
					"ResourcesAB/Tutorial/EventController", "UI Root", true));
                // The tutorial scene ID comes from the "TutorialPara" Constant entry and is set
                // right after the prefab load starts, before its callback has run.
                AvatarHelper.Instance.SceneID = BaseData<string, Constant>.Data["TutorialPara"].Value01;
            }
        }

        //Use for Event Trigger!
        public IEnumerator FaceToMob(int mobID) {
            // Polls at most 10 times, 0.1 s apart, so the wait for a mob to spawn is about one
            // second.
            int waitForMob = 10;

            while (!this._onAliveCheck(mobID) && waitForMob > 0) {
                waitForMob--;
                if (waitForMob < 0)
                    UnityEngine.Debug.LogWarning("[EventRegister.FaceToMob] waitForMob, No Mob ID:" + mobID + ", waitTime: " + (-waitForMob));
                yield return new WaitForSeconds(0.1f);
            }

            // Checked again after the loop, because the loop also ends when the retries run out
            // while the mob is still absent.
            if (this._onAliveCheck(mobID)) {
                var mobPosition = Vector3.zero;
                // Takes the position of the first spawned mob whose MobID matches. If no match is
                // reached, mobPosition stays Vector3.zero.
                var ite = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects.Values.GetEnumerator();
                while (ite.MoveNext()) {
                    GameObject mobInfoObj  = ite.Current;
                    var mobInfoComponent = mobInfoObj.GetComponent<MobInfoComponent>();
                    if (mobInfoComponent != null) {
                        var mobInfo = (MobInfo)mobInfoComponent.Info;
                        if (mobInfo == null) {
                            UnityEngine.Debug.LogWarning("[EventRegister._onAliveCheck] MobInfo null referance ");
                            StopCoroutine("FaceToMob");
                        } else if (mobInfo.MobID == mobID) {
                            mobPosition = mobInfo.Position;
                            break;
                        }
                    }
                }
                // FaceToPosition yields only on the BackBehind stage. The zoom and axis stages
                // that follow are started without being awaited, so this coroutine can finish
                // while the camera is still moving.
                yield return StartCoroutine(this.FaceToPosition(mobPosition));
            } else {
                UnityEngine.Debug.LogWarning("[EventRegister._onAliveCheck] MobID is Not Alive, MobID: " + mobID);
                StopCoroutine("FaceToMob");
            }
        }

        /// <summary>
        /// Immediate version: turns the player and calls BackBehind once, without running the timed
        /// zoom and axis chain.
        /// </summary>
        public void FaceToPos(Vector3 position) {
            MainPlayerInfoComponent.Current.transform.LookAt(position);
            UserInputManager.Instance.CameraMediator.BackBehind();
        }

        public void FaceToPosOffset(Vector3 position) {
            // The argument is an offset from the player's current position. For example, (0, 0, 1)
            // makes the player look one unit along world +z from where it stands.
            Vector3 offsetPosition = MainPlayerInfoComponent.Current.transform.position + position;
            this.FaceToPos(offsetPosition);
        }

        public IEnumerator FaceToPosition(Vector3 position) {
            //initializing
            MainPlayerInfoComponent.Current.transform.LookAt(position);
            UserInputManager.Instance.CameraMediator.BackBehind();
            StopCoroutine("_backBehindFadeBack");
            yield return StartCoroutine(_backBehindFadeBack(this._backBehindCountBack));
        }

        public IEnumerator FaceToPositionOffset(Vector3 position) {
            // Turns the offset into a world position, then runs the full timed camera sequence
            // toward it.
            Vector3 offset = MainPlayerInfoComponent.Current.transform.position + position;
            StopCoroutine("FaceToPosition");
            yield return StartCoroutine(FaceToPosition(offset));
        }

        //Teleport
        public void ResetPlayerPosition(Vector3 factTo) {
            // Coordinates are multiplied by 10000 and truncated to integers. For example, x =
            // 1.23456 is sent as 12345, and fractions beyond four decimals are lost.
            long[] position = new long[4] { 14, (int)(factTo.x * 10000f), (int)(factTo.y * 10000f), (int)(factTo.z * 10000f) };
            JsonData json = new JsonData();

            MainPlayerInfoComponent.Current.Info.SendRPC((byte)Protocol.EntityBase.PlayerInfoRPC.MiscCmd,
                (int)Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, position, json.ToJson());
        }
        #endregion
        #endregion

        #region Inner Funciton

        /// <summary>
        /// Sets the singleton's state to idle when the component wakes, so a tutorial starts only
        /// through TriggerStart.
        /// </summary>
        void Awake() {
            TriggerEvent = (progressID) => { };
            TriggerNextID = (progressID) => { };
            TriggerNext = () => { };
            TriggerFinish = (flag) => { };
            TriggerTutorialStart = () => { };
            TriggerTitle = (flag) => { };

            EventRegister.Instance.RegisterState = EventState.idle;
        }
        /// <summary>
        /// Has the callback shape that InstancePrefabAsync expects. The loaded object and the
        /// parameters are ignored, and the only effect is raising TriggerTutorialStart.
        /// </summary>
        void _triggerStart(GameObject eventControllerObj,List<object> paraObj) {
            TriggerTutorialStart();
        }

        /// <summary>
        /// First camera stage: one BackBehind call every 0.25 s for the given count. At the end it
        /// starts the zoom stage with (int)(_backBehindCountZoom / ZoomGap) steps and ZoomInOffset.
        /// </summary>
        private IEnumerator _backBehindFadeBack(int _backBehindCountBack) {
            while (_backBehindCountBack > 0) {
                UserInputManager.Instance.CameraMediator.BackBehind();
                _backBehindCountBack--;
                yield return new WaitForSeconds(0.25f);
            }
            StopCoroutine("_backBehindFadeBack");//停止自己
            StopCoroutine("_backBehindFadeZoom");
            StartCoroutine(_backBehindFadeZoom((int)(_backBehindCountZoom / ZoomGap), ZoomInOffset));
        }

        /// <summary>
        /// Zooms out one -ZoomGap step per tick for the given count, then back in by +ZoomGap for
        /// zoomInOffset ticks. With the defaults this is 20 steps out and 0 in. It then starts the
        /// axis stage.
        /// </summary>
        private IEnumerator _backBehindFadeZoom(int _backBehindCountZoom, int zoomInOffset) {
            while (_backBehindCountZoom > 0) {
                UserInputManager.Instance.CameraMediator.Zoom = -ZoomGap;
                _backBehindCountZoom--;
                yield return new WaitForSeconds(this._backBehindGapTime);
            }
            while (zoomInOffset > 0) {
                UserInputManager.Instance.CameraMediator.Zoom = ZoomGap;
                zoomInOffset--;
                yield return new WaitForSeconds(this._backBehindGapTime);
            }
            StopCoroutine("_backBehindFadeZoom");//停止自己
            StopCoroutine("_backBehindFadeAxis");
            StartCoroutine(_backBehindFadeAxis((int)(_backBehindCountAxis / AxisGap), UpOffset, RightOffset));
        }

        /// <summary>
        /// Pushes the camera axis down for the given count, then up for uperOffset steps, then
        /// right for rightOffset steps. With the defaults this is 20 down, 5 up and 5 right, each
        /// step AxisGap in size. This is the last stage of the chain.
        /// </summary>
        private IEnumerator _backBehindFadeAxis(int backBehindCountAxis, int uperOffset, int rightOffset) {
            while (backBehindCountAxis > 0) {
                UserInputManager.Instance.CameraMediator.Axis = (-Vector2.up) * AxisGap;
                backBehindCountAxis--;
                yield return new WaitForSeconds(this._backBehindGapTime);
            }
            while (uperOffset > 0) {
                UserInputManager.Instance.CameraMediator.Axis = (Vector2.up) * AxisGap;
                uperOffset--;
                yield return new WaitForSeconds(this._backBehindGapTime);
            }
            while (rightOffset > 0) {
                UserInputManager.Instance.CameraMediator.Axis = (Vector2.right) * AxisGap;
                rightOffset--;
                yield return new WaitForSeconds(this._backBehindGapTime);
            }
            StopCoroutine("_backBehindFadeAxis");//停止自己
        }

        /// <summary>
        /// Scans every spawned object with no early exit. It returns true if any MobInfoComponent's
        /// info has the requested MobID. A null info is logged once per call for each such object.
        /// </summary>
        private bool _onAliveCheck(int mobID) {

            bool result = false;
            var ite = Zenlebex.Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects.Values.GetEnumerator();
            while (ite.MoveNext()) {
                GameObject mobInfoObj = ite.Current;
                var mobInfoComponent = mobInfoObj.GetComponent<MobInfoComponent>();
                if (mobInfoComponent != null) {
                    var mobInfo = (MobInfo)mobInfoComponent.Info;
                    if (mobInfo != null) {
                        if (mobInfo.MobID == mobID) {
                            result = true;
                        }
                    } else {
                        UnityEngine.Debug.LogWarning("[EventRegister._onAliveCheck] MobInfo null referance ");
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
