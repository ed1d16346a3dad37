/*
 * Third-person orbit camera that follows a character, zooms, pulls in past obstacles, and can turn
 * automatically behind the character or toward a locked-on target. Start reads tuning constants,
 * subscribes to click events, and places the camera from map data, from a position saved by
 * Release, or through Reset. Each frame, Update refreshes the look-at point, takes a lock-on
 * follow step and sphere-casts to shorten the distance past obstacles. LateUpdate then applies
 * zoom, picks free input rotation, a timed follow turn or an automatic back-behind turn, and
 * positions the camera through DistanceUpdate. Input values are written by callbacks and cleared
 * at the end of every LateUpdate, and a positive _backBehindTime blocks new input and new turns
 * while a turn runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework
{
    [AddComponentMenu("Zenlebex/Camera/Three Person Free Camera Controller")]
    [RequireComponent(typeof(CapsuleCollider))]
    public class ThreePersonCameraController : BaseCameraController
    {
        #region Enum

        /// <summary>
        /// Indexes into AngleParam, with Count sizing that array. ForwardUpdate blends each Near
        /// and Far pair according to the current zoom distance.
        /// </summary>
        public enum CameraAngleParam { NearLookForwardAngle, NearLookBelowAngle, FarLookForwardAngle, FarLookBelowAngle, Count }

        /// <summary>
        /// The integer value keys FollowUpMinDeg and FollowUpMaxDeg. walk is 1 and lockOn is 2,
        /// matching the cases in SetupFollowUpDegRange, while none is 0 and takes the default
        /// branch.
        /// </summary>
        public enum FollowUpType { none, walk, lockOn }

        #endregion

        /// <summary>
        /// LateUpdate compares this against a squared distance, so the character must move more
        /// than about 2.24 units (the square root of 5) from the last stationary position before an
        /// automatic back-behind turn starts.
        /// </summary>
        private const float _movementThreshold = 5f;
        /// <summary>
        /// In degrees: FollowUpdate ends a turn once the camera-to-character heading is within this
        /// angle of the target forward.
        /// </summary>
        private const float _rotationThreshold = 5f;
        /// <summary>
        /// Length of the downward ray in IsGrounded, which starts GroundedCheckOffset below the
        /// camera position.
        /// </summary>
        private const float _groundedDistance = 0.5f;

        #region Public Fields
        // profile
        public LayerMask ObstacleLayers = (LayerMask)LayerMask.GetMask("Obstacle");
        public LayerMask GroundLayers = (LayerMask)Physics.AllLayers;
        public float GroundedCheckOffset = 0.5f;
        /// <summary>
        /// Base duration in seconds of a follow turn. CameraFactToPoint divides it by the scale, so
        /// 0.5 with a scale of 0.25 gives a 2 second turn.
        /// </summary>
        public float FollowUpdateTime = 0.5f;
        /// <summary>
        /// Pitch limits in degrees, indexed by CameraAngleParam.
        /// </summary>
        public float[] AngleParam = new float[(int)CameraAngleParam.Count] { 30f, 3f, 30, 30f };
        public bool IsShowGizmos = true;

        // input
        public float RotationUpdateSpeed = 120f;
        public float LookUpSpeed = 60f;

        // behavior
        public float MaxDistance = 7.5f;
        public float MinDistance = 2.5f;
        public float UpdateZoomSpeed = 15f;
        public bool IsBackBehind = false;
        public bool IsReverseVertical = false;
        public bool IsReverseHorizontal = false;
        
        /// <summary>
        /// Keyed by (int)FollowUpType and filled lazily by SetupFollowUpDegRange. InFollowUpRange
        /// reads both dictionaries by key directly.
        /// </summary>
        public Dictionary<int, int> FollowUpMinDeg = new Dictionary<int, int> { };
        public Dictionary<int, int> FollowUpMaxDeg = new Dictionary<int, int> { };
        #endregion

        #region Private Fields
        private Collider _lookAtCollider;

        /// <summary>
        /// Character position at the moment the camera last stopped turning or rotating. Automatic
        /// back-behind measures movement from this point.
        /// </summary>
        private Vector3 _lastStationaryPosition;
        /// <summary>
        /// _optimalDistance is the zoom-controlled desired distance. _lookAtDistance is the
        /// distance DistanceUpdate actually uses, which Update may shorten after an obstacle hit.
        /// </summary>
        private float _optimalDistance;
        private float _lookAtDistance;
        private Vector3 _lookAtPosition;
        private float _halfFieldOfView;
        /// <summary>
        /// Set in FreeUpdate when the camera forward is closer to down than to up. ForwardUpdate
        /// reads it to choose which pitch limit applies.
        /// </summary>
        private bool _lookBelow;
        
        /// <summary>
        /// Per-frame input, written by the input callbacks and by FollowUpCamera, and cleared at
        /// the end of LateUpdate.
        /// </summary>
        private float _zoomValue;
        private float _rotationValue;
        private float _lookUpValue;
        /// <summary>
        /// Duration of the current follow turn. While it is above zero a turn is active, and
        /// UpdateAxis, BackBehind and FollowUpCamera ignore new requests. FollowUpdate sets it back
        /// to zero once the heading is within _rotationThreshold.
        /// </summary>
        private float _backBehindTime = 0f;

        private IClickObjectMeditaor _clickObjectMeditaor;
        private OBDATEC.PlayerInfoComponent _targetCharacter;

        /// <summary>
        /// Target forward, target right and total angle of the active turn, all set by
        /// CameraFactToPoint.
        /// </summary>
        private Vector3 _backBehindForward;
        private Vector3 _backBehindRight;
        private float _backBehindAmount;
        /// <summary>
        /// Loaded from the constant table on first use by CameraFaceToObj. A value of -1 means it
        /// has not been loaded yet.
        /// </summary>
        private float _cameraFaceToObjSpeed = -1f;
        /// <summary>
        /// World +Z, the reference direction for the map-supplied initial rotation in
        /// SetupInitialCamera.
        /// </summary>
        private Vector3 _zeroForward = new Vector3(0f, 0f, 1f);
        
        /// <summary>
        /// ResetCameraPos writes this value to AvatarHelper before calling Reset.
        /// </summary>
        [SerializeField]
        private float _testInitForwardY = -0.22f;

        /// <summary>
        /// Static, so the value carries over between controller instances. Reset reloads it from
        /// AvatarHelper, and Update overwrites it whenever the obstacle cast hits nothing.
        /// </summary>
        public static float InitDistance = 6.5f;
        public static float InitForwardY = -0.22f;

        #endregion

        #region Public Properties

        /// <summary>
        /// Camera forward with its horizontal part turned to the character's facing. The horizontal
        /// length and the vertical component are kept, so pitch stays while yaw snaps to the
        /// character. For example, camera forward (0.6, -0.8, 0) with the character facing (0, 0,
        /// 1) gives (0, -0.8, 0.6).
        /// </summary>
        public Vector3 SnappedCameraForward
        {
            get
            {
                Vector2 flatForward = new Vector2(_cameraTransfrom.forward.x, _cameraTransfrom.forward.z);
                flatForward = new Vector2(_characterTransform.forward.x, _characterTransform.forward.z).normalized * flatForward.magnitude;
                return new Vector3(flatForward.x, _cameraTransfrom.forward.y, flatForward.y);
            }
        }

        public OBDATEC.PlayerInfoComponent TargetCharacter
        {
            get
            {
                return _targetCharacter;
            }
        }
        
        #endregion

        #region Public Method

        /// <summary>
        /// Adds one more joystick offset subscription beyond the base ones. Start calls this
        /// method, and Release removes the subscription.
        /// </summary>
        public override void Init()
        {
            base.Init();

            Singleton<UserInputManager>.Instance.JoystickMediator.AddOffsetEvent(OnUpdateJoystickAxis);
        }

        public override void Release()
        {
            base.Release();

            if (Singleton<UserInputManager>.IsExistInstance)
            {
                Singleton<UserInputManager>.Instance.JoystickMediator.RemoveOffsetEvent(OnUpdateJoystickAxis);
            }

            // These click subscriptions were made in Start on this cached mediator, not in Init.
            _clickObjectMeditaor.RemoveClickObjectEvent(OnClickObject);
            _clickObjectMeditaor.RemoveRemoveClickObjectEvent(OnRemoveClickObject);

            // Only while the scene is switching, the camera offset from the look-at point is
            // stored in spherical form together with the character forward. SetupInitialCamera in
            // the next scene uses them to rebuild the camera relative to the new facing.
            if (AvatarHelper.Instance && SceneManager.State == SceneControllerState.Switching)
            {
                AvatarHelper.Instance.SaveCameraPos = TranToSphericalCoordinate(_cameraPosition - _lookAtPosition);
                AvatarHelper.Instance.SavePlayerForward = _characterTransform.forward;
            }
        }

        /// <summary>
        /// 跟隨角色轉向
        /// </summary>
        /// <param name="scale">轉向速度比例(1-100)</param>
        public void BackBehind(float scale = 0f)
        {
            // The horizontal direction from camera to character serves as the current camera
            // heading. A scale of zero or less falls back to AvatarHelper.BackCameraScale.
            Vector3 cameraTForward = _characterTransform.position - _cameraPosition;
            cameraTForward = new Vector3(cameraTForward.x, 0f, cameraTForward.z);
            //if scale <= 0, get avatar helper's scale
            if (scale <= 0f)
                scale = AvatarHelper.Instance.BackCameraScale;

            BackBehind(scale, cameraTForward);
        }

        /// <summary>
        /// 依照鏡頭位置和角色面向向量跟隨
        /// </summary>
        /// <param name="scale">轉向速度比例(1-100)</param>
        /// <param name="cameraForward">目前鏡頭正向量</param>
        public void BackBehind(float scale, Vector3 cameraForward)
        {
            // A turn already in progress is never restarted or replaced.
            if (_backBehindTime > 0)
            {
                return;
            }

            CameraFactToPoint(scale, cameraForward, _characterTransform.forward, _characterTransform.right);
        }

        /// <summary>
        /// camera face point forward
        /// </summary>
        /// <param name="scale">scale 越小越接近 正向 看怪物而不是玩家，reset時此值設為 1</param>
        /// <param name="cameraForward"></param>
        /// <param name="faceToForward"></param>
        /// <param name="faceToRight"></param>
        public void CameraFactToPoint(float scale, Vector3 cameraForward, Vector3 faceToForward, Vector3 faceToRight)
        {
            // A request with any zero vector is dropped, and any active turn keeps going.
            if (cameraForward == Vector3.zero ||
                faceToForward == Vector3.zero ||
                faceToRight == Vector3.zero)
            {
                return;
            }

            _backBehindTime = 0f;
            // Turn duration shrinks as the scale grows: FollowUpdateTime 0.5 with a scale of 2
            // gives 0.25 seconds.
            _backBehindTime = FollowUpdateTime / scale;//秒數

            _backBehindForward = faceToForward;
            _backBehindRight = faceToRight;

            // Total angle to cover. FollowUpdate spreads it over the duration one frame at a time.
            _backBehindAmount = Vector3.Angle(cameraForward, _backBehindForward);
        }

        /// <summary>
        /// 鏡頭對準目標
        /// </summary>
        /// <param name="loolAtObj"></param>
        public void CameraFaceToObj(GameObject loolAtObj)
        {
            if (loolAtObj == null || _characterTransform == null)
            {
                return;
            }

            // Turns the camera so that looking past the character faces the object. The target
            // forward is the character-to-object direction on the ground plane, and the right
            // vector is that direction rotated 90 degrees about up.
            Vector3 cameraTForward = _characterTransform.position - _cameraPosition;
            cameraTForward = new Vector3(cameraTForward.x, 0f, cameraTForward.z); //看怪物向量
            Vector3 lookAtForward = loolAtObj.transform.position - _characterTransform.position;
            lookAtForward = new Vector3(lookAtForward.x, 0f, lookAtForward.z); 
            Vector3 lookAtRequiredRight = (Quaternion.AngleAxis(90f, Vector3.up) * lookAtForward); //垂直看怪物向量的向量

            // check speed setting 
            if (_cameraFaceToObjSpeed <= 0f)
            {
                // Loaded once: the constant's Value01 divided by 10000 becomes the scale passed to
                // CameraFactToPoint.
                _cameraFaceToObjSpeed = OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["CameraAutoPara2"].Value01 / 10000f;
            }

            // if still <= 0, Error.
            if (_cameraFaceToObjSpeed <= 0f)
            {
                // Falling back to 1 keeps FollowUpdateTime as the turn duration and stops any
                // later reload attempt.
                _cameraFaceToObjSpeed = 1f;
                UnityEngine.Debug.LogError("[ThreePersonCameraController.CameraFaceToObj] CameraAutoPara2 in Constant data error.");
            }

            CameraFactToPoint(_cameraFaceToObjSpeed, cameraTForward, lookAtForward, lookAtRequiredRight);
        }
        
        protected override void OnUpdateZoom(float zoom)
        {
            _zoomValue = zoom;
        }

        protected override void OnUpdateAxis(Vector2 axis)
        {

            // Horizontal rotation input while locked on asks the click mediator to remove the
            // clicked object, ending the lock-on. OnRemoveClickObject, subscribed in Start, is
            // what clears _targetCharacter.
            if (_targetCharacter != null && axis.x != 0)
            {
                //如果華鼠做轉向, 則清除目標
                _clickObjectMeditaor.RemoveClickObject();
            }

            UpdateAxis(axis);
        }

        protected override void OnBackBehind()
        {
            BackBehind();
        }

        /// <summary>
        /// 依照目標向量進行追蹤攝影。
        /// </summary>
        /// <param name="forwardX">目標向量X軸資訊。</param>
        /// <param name="forwardZ">目標向量Z軸資訊。</param>
        /// <param name="scale">轉向速度比例(0-90)</param>
        public void FollowUpCamera(float forwardX, float forwardZ, float scale, FollowUpType type)
        {
            // No follow step is taken while a timed turn runs.
            if (_backBehindTime > 0)
            {
                return;
            }

            // Atan2(z, x) measures counter-clockwise from +X. Negating it and adding 90 gives a
            // yaw measured clockwise from +Z, so direction (0, 1) gives 0 degrees and (1, 0) gives
            // 90.
            float angle = Mathf.Atan2(forwardZ, forwardX) * Mathf.Rad2Deg;
            angle = -angle + 90; // 差計算點.
            float camerDeg = _camera.transform.localEulerAngles.y;
            float deg = camerDeg - angle;
            
            // Wraps the yaw difference into the range -180 to 180. A camera yaw of 350 with a
            // target of 10 gives 340, which wraps to -20.
            if (deg > 180)
            {
                deg = deg - 360;
            }
            else if (deg < -180)
            {
                deg = deg + 360;
            }

            int followUpTypeValue = (int)type;
            SetupFollowUpDegRange(followUpTypeValue);

            float speedFactor = 1f;

            // When locked on, the speed is scaled by 10 divided by the camera-to-target distance
            // and capped at 1. A target 20 units away halves the step, and any target within 10
            // units gets full speed.
            if (type == FollowUpType.lockOn)
            {
                speedFactor = 10f / Vector3.Distance(_cameraTransfrom.position, _targetCharacter.transform.position);
                speedFactor = speedFactor > 1f ? 1f : speedFactor;
            }

            // A step happens only when the difference's magnitude lies strictly between the
            // minimum and maximum degrees. With a 5 to 175 range, a difference of 3 or 178 degrees
            // causes no step.
            if (InFollowUpRange(deg, followUpTypeValue))
            {
                float rad = deg * Mathf.Deg2Rad;
                scale = scale > 90f ? 90f : scale;//預防scale過快造成畫面不順暢
                // The step goes through UpdateAxis like user input, so it becomes _rotationValue
                // for LateUpdate. For example, deg 30, scale 50 and speedFactor 1 give axis.x of
                // 0.5236 × 50 / 100, about 0.26.
                UpdateAxis(Vector2.right * rad * scale / 100f * speedFactor);
            }
        }

        #endregion

        #region Private Method

        private void OnUpdateJoystickAxis(Vector2 axis)
        {
        }

        /// <summary>
        /// Fallback placement: the distance comes from InitDistance, the camera faces the
        /// character's heading pitched by InitForwardY, and DistanceUpdate(0) positions it at once.
        /// </summary>
        private void Reset()
        {
            if (_cameraTransfrom != null)
            {
                _lastStationaryPosition = _characterTransform.position;

                if (AvatarHelper.Instance != null)
                {
                    InitDistance = AvatarHelper.Instance.ThreePersonCameraInitDistance;
                    InitForwardY = AvatarHelper.Instance.ThreePersonCameraInitForwardY;
                }
                
                // Clamped to the distance limits, so an InitDistance of 10 with MaxDistance 7.5
                // becomes 7.5.
                _lookAtDistance = _optimalDistance = Mathf.Clamp(InitDistance, MinDistance, MaxDistance);
                
                // Setting forward normalizes the vector. With facing (0, 0, 1) and y = -0.22, the
                // camera tilts down about 12.4 degrees.
                _cameraTransfrom.forward = new Vector3(_characterTransform.forward.x, InitForwardY, _characterTransform.forward.z);
                
                _lookAtPosition = _characterTransform.position + LookAtPositionOffset;
                DistanceUpdate(0f);
            }
        }

        // Use this for initialization
        private void Start()
        {
            Init();

            // The collider's horizontal extents size the obstacle sphere cast in Update. Without a
            // collider, the component removes itself.
            _lookAtCollider = GetComponent<Collider>();
            if (_lookAtCollider == null)
            {
                CommonLogger.Error("No lookAt Collider assigned. Please correct and restart.");
                Destroy(this);
                return;
            }

            if (Camera.main != null)
            {
                // Half the vertical field of view. Update halves it again when it sizes the cast
                // radius.
                _halfFieldOfView = Camera.main.fieldOfView * 0.5f;
            }
            else if (IntroCameraController.Instance.MainCamera != null)
            {
                _halfFieldOfView = IntroCameraController.Instance.MainCamera.fieldOfView * 0.5f;
            }
            else
            {
                CommonLogger.Error("No camera assigned. Please correct and restart.");
                Destroy(this);
                return;
            }
    
            // Constant values are divided by 10000 to give scales stored on AvatarHelper: Value08
            // for back-behind turns and Value07 for lock-on following.
            if (OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data.ContainsKey("CameraAutoPara"))
            {
                AvatarHelper.Instance.BackCameraScale = OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["CameraAutoPara"].Value08 / 10000f;
                AvatarHelper.Instance.LockOnFollowUpCameraScale = OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["CameraAutoPara"].Value07 / 10000f;
            }

            // Click subscriptions are made here on the cached mediator, and Release removes them.
            _clickObjectMeditaor = Singleton<UserInputManager>.Instance.ClickObject;
            _clickObjectMeditaor.AddClickObjectEvent(OnClickObject);
            _clickObjectMeditaor.AddRemoveClickObjectEvent(OnRemoveClickObject);
            
            SetupInitialCamera();
        }

        // Update is called once per frame
        // Do proccess raycast. Update position of camera.
        private void Update()
        {
            if (SimpleShakeCameraController.Instance.IsShake)
            {
            }

            // The look-at point is refreshed before the follow step and the sphere cast, so both
            // use this frame's character position.
            _lookAtPosition = _characterTransform.position + LookAtPositionOffset;
            
            //追蹤角色
            if (_targetCharacter != null)
            {
                // Lock-on following uses the ground-plane direction from this object to the
                // target.
                FollowUpCamera(_targetCharacter.gameObject.transform.position.x - transform.position.x, _targetCharacter.gameObject.transform.position.z - transform.position.z, AvatarHelper.Instance.LockOnFollowUpCameraScale, FollowUpType.lockOn);
            }
            
            Vector3 rayDirection = -_cameraTransfrom.forward * _optimalDistance;

            // Compute some details now for our spherecast later 
            float halfFieldOfView = _optimalDistance * Mathf.Tan(_halfFieldOfView * 0.5f  *Mathf.Deg2Rad);
            float radius = Mathf.Min(Mathf.Max(_lookAtCollider.bounds.extents.x, _lookAtCollider.bounds.extents.z) * 2f, halfFieldOfView);

            RaycastHit hitInfo;
            bool hasHit = false;
                        
            // Casts from the look-at point back toward the camera, against ObstacleLayers only.
            hasHit = Physics.SphereCast(_lookAtPosition, radius, rayDirection, out hitInfo, _optimalDistance, ObstacleLayers);
            // Setup the look-at distance, shortened by any obstacle hit
            if (hasHit)
            {
                // On a hit, the camera pulls in to the hit point's distance from the character,
                // never beyond the desired distance.
                _lookAtDistance = Mathf.Min((hitInfo.point - _characterTransform.position).magnitude, _optimalDistance);
            }
            else
            {
                // With a clear line, the desired distance is also saved as InitDistance and on
                // AvatarHelper, so a later Reset or a new controller starts at it.
                _lookAtDistance = (_optimalDistance );
                if (AvatarHelper.Instance != null)
                {
                    AvatarHelper.Instance.ThreePersonCameraInitDistance = (_optimalDistance);
                }
                InitDistance = _lookAtDistance;
            }
        }

        private void LateUpdate()
        {
            if (SimpleShakeCameraController.Instance.IsShake)
            {
            }
            
            // A floor of 0.01 seconds keeps zoom, rotation and follow steps from vanishing on very
            // short frames.
            float deltaTime = Time.deltaTime;
            if (deltaTime < 0.01f)
            {
                deltaTime = 0.01f;
            }

            // Positive zoom input shortens the distance. Zoom 1 at speed 15 with deltaTime 0.02
            // moves the camera in by 0.3 units, clamped to MinDistance and MaxDistance.
            _optimalDistance = Mathf.Clamp(_optimalDistance + (_zoomValue * -UpdateZoomSpeed * deltaTime), MinDistance, MaxDistance);
            // Each frame, user rotation or look-up input takes priority, then an active timed
            // turn, then automatic back-behind if it is enabled and the character has moved far
            // enough. Free input also resets the stationary point, so the automatic turn waits for
            // new movement.
            if (_rotationValue != 0f || _lookUpValue != 0f)
            {
                FreeUpdate(deltaTime);

                _lastStationaryPosition = _characterTransform.position;
            }
            else
            {
                if (_backBehindTime > 0)
                {
                    FollowUpdate(deltaTime);
                    if (_backBehindTime <= 0)
                    {
                        _lastStationaryPosition = _characterTransform.position;
                        _backBehindTime = 0f;
                    }
                }
                else if (IsBackBehind)
                {
                    if ((_characterTransform.position - _lastStationaryPosition).sqrMagnitude > _movementThreshold)
                    {
                        BackBehind();
                    }
                }

                // Zoom alone re-applies the pitch limits, because the allowed angles depend on
                // distance.
                if (_zoomValue != 0f)
                {
                    ForwardUpdate();
                }
            }

            // The camera is repositioned every frame, so it keeps following the character even
            // without input.
            DistanceUpdate(deltaTime);

            // Input is consumed per frame, so callbacks must write it again before the next
            // LateUpdate.
            _zoomValue = 0f;
            _rotationValue = 0f;
            _lookUpValue = 0f;
        }

        private void OnDrawGizmosSelected()
        {
            if (!IsShowGizmos || _camera == null)
            {
                return;
            }

            Gizmos.color = Color.green;
            Gizmos.DrawLine(_characterTransform.position, _characterTransform.position + _characterTransform.forward);

            // The gizmo colour shows IsGrounded's result: blue when the ray under the camera hits
            // ground.
            Gizmos.color	=	IsGrounded() ? Color.blue : Color.red;
            Gizmos.DrawLine(_cameraPosition + _characterTransform.up * -GroundedCheckOffset, _cameraPosition + _characterTransform.up * -(GroundedCheckOffset + _groundedDistance));

            Gizmos.color = Color.green;
            Gizmos.DrawLine(_cameraPosition, _cameraPosition + _cameraTransfrom.forward);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(_cameraPosition, _cameraPosition + SnappedCameraForward);
        }

        #endregion

        #region MyRegion
        private void OnDestroy()
        {
            Release();
        }
        private void OnClickObject(GameObject obj)
        {
            // In PVP, a player is locked on only if the main player has no team or the player's
            // name is not in the team member list. In other scene types, a mob is locked on only
            // when its faction in the mob data is not 1.
            if (obj != null)
            {
                var comp = obj.GetComponent<OBDATEC.PlayerInfoComponent>();
                if (comp != null)
                {
                    if (Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.PVP)
                    {
                        var info = comp.Info as OBDATEC.ClientPlugin.PlayerInfo;

                        // 當目標船是自己的隊伍時，不提供追蹤鏡頭
                        if (info != null &&
                            !(OBDATEC.MainPlayerInfoComponent.Current.PlayerInfo.TeamData != null &&
                            OBDATEC.MainPlayerInfoComponent.Current.PlayerInfo.TeamData.MemberList.Contains(info.PlayerName)))
                        {
                            _targetCharacter = obj.GetComponent<OBDATEC.PlayerInfoComponent>();
                        }
                    }
                    else
                    {
                        var info = comp.Info as OBDATEC.ClientPlugin.MobInfo;
                        if (info != null && OBDATEC.Common.BaseData<int, OBDATEC.Common.MobMainData>.Data[info.MobID].Faction != 1)
                        {
                            _targetCharacter = obj.GetComponent<OBDATEC.PlayerInfoComponent>();
                        }
                    }
                }
            }
        }

        private void OnRemoveClickObject()
        {
            _targetCharacter = null;
        }
        #endregion

        #region Call by update
        private void FollowUpdate(float deltaTime)
        {
            // Each frame, the camera rotates about the look-at point around world up by a fixed
            // share of the total angle. The share is capped at the remaining angle, so the turn
            // does not overshoot.
            Vector3 cameraTForward = _characterTransform.position - _cameraPosition;
            cameraTForward = new Vector3(cameraTForward.x, 0f, cameraTForward.z);
            float currentAngle = Vector3.Angle(cameraTForward, _backBehindForward);
            if (currentAngle < _rotationThreshold)
            {
                _lastStationaryPosition = _characterTransform.position;
                _backBehindTime = 0f;
                return;
            }
            // For example, an amount of 90, a duration of 0.5 and deltaTime 0.02 give 3.6 degrees
            // per frame, about 25 frames for the whole turn when not capped.
            float backToFrorwardAmount = _backBehindAmount * deltaTime / _backBehindTime;
            currentAngle = backToFrorwardAmount > currentAngle ? currentAngle : backToFrorwardAmount;
            // The rotation sign depends on whether the camera heading is nearer the target's right
            // or left vector.
            if (Vector3.Angle(cameraTForward, _backBehindRight) < Vector3.Angle(cameraTForward, _backBehindRight * -1))
            {
                currentAngle = currentAngle * -1;
            }
            RotateAround(_lookAtPosition, Vector3.up, currentAngle);
        }

        private void FreeUpdate(float deltaTime)
        {
            // Horizontal input orbits the camera around world up through the look-at point.
            if (_rotationValue != 0f)
            {
                float angle = _rotationValue * RotationUpdateSpeed * deltaTime;
                RotateAround(_lookAtPosition, Vector3.up, angle);
            }

            if (_lookUpValue != 0f)
            {
                float angle = _lookUpValue * -LookUpSpeed * deltaTime;
                _lookBelow = Vector3.Angle(_cameraTransfrom.forward, _characterTransform.up * -1) > Vector3.Angle(_cameraTransfrom.forward, _characterTransform.up);
                // When grounded and looking down, only positive angles are applied, and they turn
                // the camera in place around its own right axis instead of orbiting.
                if (IsGrounded() && _lookBelow)
                {
                    if (angle > 0)
                    {
                        RotateAround(_cameraPosition, _cameraTransfrom.right, angle);
                    }
                }
                else
        {
                    // Otherwise the camera orbits vertically, re-aims at the look-at point, and
                    // ForwardUpdate limits the pitch.
                    RotateAround(_lookAtPosition, _cameraTransfrom.right, angle);
                    _cameraTransfrom.LookAt(_lookAtPosition);
                    ForwardUpdate();
                }
            }
        }

        private void ForwardUpdate()
        {
            // The allowed angle between character forward and snapped camera forward is blended by
            // distance / MaxDistance: the Far entries apply at distance 0 and the Near entries at
            // MaxDistance. With the defaults at half of MaxDistance, the look-below limit is
            // Lerp(30, 3, 0.5) = 16.5. Once the angle reaches the limit, the camera orbits about
            // its right axis by the difference.
            float angle = Vector3.Angle(_characterTransform.forward, SnappedCameraForward);
            float lerp = _optimalDistance / MaxDistance;
            float nearLookForwardAngle = Mathf.Lerp(AngleParam[(int)CameraAngleParam.FarLookForwardAngle], AngleParam[(int)CameraAngleParam.NearLookForwardAngle], lerp);
            float nearLookBelowAngle = Mathf.Lerp(AngleParam[(int)CameraAngleParam.FarLookBelowAngle], AngleParam[(int)CameraAngleParam.NearLookBelowAngle], lerp);

            float deltaAngle = 0f, allowAngle = 0f;
            if (_lookBelow)
            {
                allowAngle = nearLookBelowAngle;
                deltaAngle = angle - nearLookBelowAngle;
            }
            else
            {
                allowAngle = nearLookForwardAngle;
                deltaAngle = nearLookForwardAngle - angle;
            }
            
            if (angle >= allowAngle)
            {          
                RotateAround(_lookAtPosition, _cameraTransfrom.right, deltaAngle);

                // If the rotation tipped the camera over, its up is forced back to world up.
                if (_cameraTransfrom.up.y < 0)
                {
                    _cameraTransfrom.up = Vector3.up;
                }
            }
        }

        private void DistanceUpdate(float deltaTime)
        {
            // The camera sits _lookAtDistance behind the look-at point along its forward.
            // _cameraPosition keeps this base position, while the transform gets an extra offset
            // from the CameraPositionEulerOffset and CameraPositionDistanceOffset settings,
            // flattened so it never changes height.
            Vector3 cameraPosition = _lookAtPosition - _cameraTransfrom.forward * _lookAtDistance;

            _cameraPosition = cameraPosition;
            Vector3 forward = _cameraTransfrom.forward; forward.Normalize();

            Vector3 offset = Quaternion.Euler(CameraPositionEulerOffset.x, CameraPositionEulerOffset.y, CameraPositionEulerOffset.z) * forward * CameraPositionDistanceOffset;

            offset.y = 0f;

            _cameraTransfrom.position = _cameraPosition + offset;
        }
        
        private bool IsGrounded()
        {
            return Physics.Raycast(_cameraPosition + _characterTransform.up * -GroundedCheckOffset, -_characterTransform.up, _groundedDistance, GroundLayers);
        }

        /// <summary>
        /// 檢查deg角度是否在指定範圍
        /// </summary>
        /// <param name="deg"></param>
        /// <returns></returns>
        private bool InFollowUpRange(float deg, int dictKey)
        {
            // Reads both dictionaries by key, so SetupFollowUpDegRange must run first for this
            // key. FollowUpCamera calls it just before.
            var minDeg = FollowUpMinDeg[dictKey];
            var maxDeg = FollowUpMaxDeg[dictKey];

            // Accepts deg between min and max, or between -max and -min. With 5 and 175, both 30
            // and -30 pass, while 3, -3 and 178 fail.
            return (deg > minDeg && deg < maxDeg) || (deg < (minDeg * -1) && deg > (maxDeg * -1)); //角度檢查
        }

        private bool IsPlayerMoving()
        {
            return _characterTransform.position != _lastStationaryPosition; 
        }

        private void UpdateAxis(Vector2 axis)
        {
            // Ignored during a timed turn. By default both axes are negated. IsReverseVertical
            // flips the sign of the horizontal rotation value, and IsReverseHorizontal flips the
            // look-up value.
            if (_backBehindTime > 0)
            {
                return;
            }

            _rotationValue = -axis.x;
            if (IsReverseVertical)
            {
                _rotationValue = axis.x;
            }

            _lookUpValue = -axis.y;
            if (IsReverseHorizontal)
            {
                _lookUpValue = axis.y;
            }
        }

        #endregion

        #region Utility
        private void SetupFollowUpDegRange(int dictKey)
        {
            // Runs only once per key, and later calls keep the stored range. With the constant
            // present, walk reads Value01 and Value02, lockOn reads Value05 and Value06, and other
            // keys get 5 to 175. Values are then corrected: a minimum below 1 becomes 5, a maximum
            // above 179 becomes 175, and a minimum not below the maximum resets both to 5 to 175.
            // Without the constant the range is 5 to 150 with no correction.
            if (!FollowUpMinDeg.ContainsKey(dictKey))
            {
                if (OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data.ContainsKey("CameraAutoPara"))
                {
                    switch (dictKey)
                    {
                        case 1://walk
                            FollowUpMinDeg.Add(dictKey, OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["CameraAutoPara"].Value01);
                            FollowUpMaxDeg.Add(dictKey, OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["CameraAutoPara"].Value02);
                            break;
                        case 2://lockon
                            FollowUpMinDeg.Add(dictKey, OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["CameraAutoPara"].Value05);
                            FollowUpMaxDeg.Add(dictKey, OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["CameraAutoPara"].Value06);
                            break;
                        default:
                            FollowUpMinDeg.Add(dictKey, 5);
                            FollowUpMaxDeg.Add(dictKey, 175);
                            break;
                    }
                    //檢查是否有設定錯誤檢查數值大於1 小於179
                    if (FollowUpMinDeg[dictKey] < 1)
                    {
                        FollowUpMinDeg[dictKey] = 5;
                        UnityEngine.Debug.LogWarning("[ThreePersonCameraController.FollowUpCamera] FollowUpMinDeg is too small. set default(5)");
                    }
                    if (FollowUpMaxDeg[dictKey] > 179)
                    {
                        FollowUpMaxDeg[dictKey] = 175;
                        UnityEngine.Debug.LogWarning("[ThreePersonCameraController.FollowUpCamera] FollowUpMaxDeg is too big. set default(175)");
                    }
                    if (FollowUpMinDeg[dictKey] >= FollowUpMaxDeg[dictKey])
                    {
                        FollowUpMinDeg[dictKey] = 5;
                        FollowUpMaxDeg[dictKey] = 175;
                        UnityEngine.Debug.LogWarning("[ThreePersonCameraController.FollowUpCamera] MinDeg is greater than max. set default(5-175)");
                    }
                }
                else
                {
                    FollowUpMinDeg[dictKey] = 5;
                    FollowUpMaxDeg[dictKey] = 150;
                    UnityEngine.Debug.LogWarning("[ThreePersonCameraController.FollowUpCamera] not found \"CameraAutoPara\" in Constant. set default(5-150)");
                }
            }
        }

        /// <summary>
        /// 根據ClientMapSetting 動態產生初始化相機位置
        /// </summary>
        private void SetupInitialCamera()
        {
            
            // Sources are tried in order: the map's initial camera data for the current scene
            // element, then the spherical position saved by Release, then Reset. When the map has
            // several entries, the last one sets the position.
            var ClientMapData = Singleton<OBDATEC.ClientMapSetting>.Instance.Data;
            int sceneElementId = AvatarHelper.Instance.SceneElementID;
            Vector3 cameraPosition = Vector3.zero;
            Vector3 lookAtOffset = Vector3.zero;

            // To setup initial camera position. 
            if (ClientMapData.ContainsKey(sceneElementId) && ClientMapData[sceneElementId].InitialCameraDatas.Count > 0)
            {
                for (int i = 0; i < ClientMapData[sceneElementId].InitialCameraDatas.Count; i++)
                {
                    // The map rotation is measured against world +Z, so the character's signed yaw
                    // from +Z, in radians, is subtracted to keep the camera relative to its
                    // facing.
                    float offsetY = RotationOffset(_zeroForward, _characterTransform.forward);
                    var InitialCamera = ClientMapData[sceneElementId].InitialCameraDatas[i];
                    cameraPosition = TranToCartesianCoordinate(new Vector3(InitialCamera.Distance, InitialCamera.Theta, InitialCamera.Rotation - offsetY));
                }
            }
            else if (AvatarHelper.Instance.SaveCameraPos != Vector3.zero)
            {
                // The saved rotation is adjusted by how far the character's facing has turned
                // since it was saved.
                float offsetY = RotationOffset(AvatarHelper.Instance.SavePlayerForward, _characterTransform.forward);
                Vector3 savedPos = AvatarHelper.Instance.SaveCameraPos;
                cameraPosition = TranToCartesianCoordinate(new Vector3(savedPos.x, savedPos.y, savedPos.z - offsetY));
                
                // Only the saved position adds LookAtPositionOffset, because Release stored it
                // relative to the look-at point rather than the character.
                lookAtOffset = LookAtPositionOffset;
            }
            else
            {
                Reset();
                return;
            }

            // apply setting.
            _lookAtPosition = _characterTransform.position + LookAtPositionOffset;
            _cameraPosition = _characterTransform.position + cameraPosition + lookAtOffset;
            _cameraTransfrom.position = _cameraPosition;
            
            // The distance is taken from the placed position and then clamped, so the next
            // DistanceUpdate may move the camera in or out to the limits.
            _lookAtDistance = _optimalDistance = Mathf.Clamp(Vector3.Distance(_cameraTransfrom.position, _lookAtPosition), MinDistance, MaxDistance);
            _cameraTransfrom.LookAt(_lookAtPosition);

            // A turn toward the character's back then starts, using AvatarHelper's
            // BackCameraScale.
            BackBehind(0f);
        }

        private Vector3 TranToSphericalCoordinate(Vector3 cartesian)
        {
            // Returns (radius, polar angle from +Y, azimuth in the XZ plane from +X toward +Z),
            // with angles in radians, and TranToCartesianCoordinate reverses it. Atan alone covers
            // only positive x, so negative x adds or subtracts pi: (-1, 0, 1) gives -pi/4 + pi =
            // 3pi/4.
            Vector3 spherical;
            spherical.x = Mathf.Sqrt(Mathf.Pow(cartesian.x, 2f) + Mathf.Pow(cartesian.y, 2f) + Mathf.Pow(cartesian.z, 2f));
            spherical.y = (spherical.x == 0)? 0 : Mathf.Acos(cartesian.y / spherical.x);
            spherical.z = (cartesian.x == 0) ? 0 : Mathf.Atan(cartesian.z / cartesian.x);
            // if x < 0 (z = Mathf.Atan(y/x) + MATH.PI ).
            if (cartesian.x < 0)
            {
                if (cartesian.z < 0)
                {
                    spherical.z -= Mathf.PI;
                }
                else
                {
                    spherical.z += Mathf.PI;
                }
            }
            return spherical;
        }

        private Vector3 TranToCartesianCoordinate(Vector3 spherical)
        {
            Vector3 cartesian;
            // x = r sin θ cos φ, y = r cos θ, z = r sin θ sin φ, using the same Y-up convention as
            // the spherical conversion.
            cartesian.x = spherical.x * Mathf.Sin(spherical.y) * Mathf.Cos(spherical.z);
            cartesian.y = spherical.x * Mathf.Cos(spherical.y);
            cartesian.z = spherical.x * Mathf.Sin(spherical.y) * Mathf.Sin(spherical.z);
            return cartesian;
        }

        private float AngleDir(Vector3 from ,Vector3 to, Vector3 up)
        {
            // Sign of the turn from 'from' to 'to' about up: 1 when the dot of their cross product
            // with up is positive, -1 when negative, and 1 for parallel vectors.
            Vector3 prep = Vector3.Cross(from, to);
            float dir = Vector3.Dot(prep, up);
            if (dir > 0f)
            {
                return 1f;
            }
            else if (dir < 0f)
            {
                return -1f;
            }
            return 1f;
        }

        private float RotationOffset(Vector3 vec1, Vector3 vec2)
        {
            // Signed angle in radians, so it can be subtracted directly from a stored azimuth.
            // Turning from +Z to +X gives +pi/2.
            float vecAngle = Vector3.Angle(vec1, vec2) ;
            float rotation = vecAngle * Mathf.Deg2Rad * AngleDir(vec1, vec2, Vector3.up);
            return rotation;
        }
        
        #endregion


        #region Test
        
        /// <summary>
        /// Editor context-menu action for trying out InitForwardY values.
        /// </summary>
        [ContextMenu("Reset")]
        private void ResetCameraPos()
        {
            AvatarHelper.Instance.ThreePersonCameraInitForwardY = _testInitForwardY;
            Reset();
        }
        #endregion
    }
    
}
