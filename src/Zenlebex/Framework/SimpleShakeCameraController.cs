/*
 * Shakes the camera with random position and rotation offsets that shrink each frame. ShakeByID,
 * or Shake, which picks the normal or critical ID, reads parameters from the CameraShakeData
 * table. It then undoes any running shake through shakeRecover and sets the starting intensity.
 * LateUpdate removes the previous frame's offset, applies a fresh one scaled by the intensity, and
 * subtracts ShakeDecay. When the intensity is no longer positive, shakeRecover restores the camera
 * and resets the offset and priority state, while Start resolves the camera transform lazily
 * before any of this touches it.
 */
using UnityEngine;

namespace Zenlebex.Framework
{
    public class SimpleShakeCameraController : MonoBehaviour
    {
        /// <summary>
        /// Table IDs used by Shake for normal and critical hits; an ID missing from CameraShakeData
        /// makes ShakeByID log a warning and do nothing.
        /// </summary>
        public int NormalShakeID = 61000002;
        public int CritShakeID = 61000001;
        /// <summary>
        /// Subtracted from the intensity once per LateUpdate, so a shake lasts about intensity /
        /// decay frames; with the defaults 0.0135 / 0.02 it ends after one frame.
        /// </summary>
        public float ShakeDecay = 0.02f;
        public float ShakeIntensity = 0.0135f;
        /// <summary>
        /// Per-axis rotation limit in degrees before scaling by the current intensity: at intensity
        /// 0.0135 a limit of 30 gives at most 0.405 degrees.
        /// </summary>
        public float ShakeRotaX = 30f;
        public float ShakeRotaY = 30f;
        public float ShakeRotaZ = 30f;
        [HideInInspector]
        public float ShakeMultiplier = 1f;
        [HideInInspector]
        public bool IsShake;
        /// <summary>
        /// One-shot triggers: the next LateUpdate clears the flag and calls Shake with the matching
        /// kind.
        /// </summary>
        [HideInInspector]
        public bool NormalShake;
        [HideInInspector]
        public bool CritShake;

        /// <summary>
        /// The _pre fields hold the offset applied in the latest frame so it can be removed before
        /// the next; _posiDiff and _rotaDiff copy it for shakeRecover.
        /// </summary>
        private Vector3 _posiDiff = Vector3.zero;
        private Vector3 _prePosiDiff = Vector3.zero;
        private Quaternion _rotaDiff = Quaternion.identity;
        private Quaternion _preRotaDiff = Quaternion.identity;
        private Transform _transform;
        private float _currentShakeIntensity;
        /// <summary>
        /// Its sign flips on every shakeRecover, so the axis pushed to CameraMediator alternates
        /// between -0.1 and 0.1.
        /// </summary>
        private float _shakeRecover = 0.1f;
        private bool _isStart;

        /// <summary>
        /// Priority and ID of the running table shake; both return to 0 whenever initShakePara
        /// runs.
        /// </summary>
        private int _currShakePriority;
        private int _currShakeID;

        #region Singleton

        private static SimpleShakeCameraController _instance = null;
        public static SimpleShakeCameraController Instance
        {
            get 
            {
                // Unity's null check also treats a destroyed component as missing, so a
                // replacement is found or added.
                if (_instance == null)
                {
                    // Reuses or attaches to the main player's object; without one, a standalone
                    // GameObject hosts the component.
                    if (OBDATEC.MainPlayerInfoComponent.Current != null)
                    {
                        _instance = OBDATEC.MainPlayerInfoComponent.Current.gameObject.GetComponent<SimpleShakeCameraController>();
                        if (_instance == null)
                        {
                            _instance = OBDATEC.MainPlayerInfoComponent.Current.gameObject.AddComponent<SimpleShakeCameraController>();
                        }
                    }
                    else
                    {
                        GameObject go = new GameObject("SimpleShakeCameraController");
                        _instance = go.AddComponent<SimpleShakeCameraController>();
                    }
                }

                return _instance;
            }
        }

        #endregion Singleton

        public void Shake(bool isCrit)
        {
            if (isCrit)
            {
                this.ShakeByID(this.CritShakeID, 1f);
            }
            else
            {
                this.ShakeByID(this.NormalShakeID, 1f);
            }
        }

        public void ShakeByID(int shakeID, float expansionPara = 1f)
        {
            if (shakeID != 0 && !OBDATEC.Common.BaseData<int, OBDATEC.Common.CameraShakeData>.Data.ContainsKey(shakeID))
            {
                Debug.LogWarning("[SimpleShakeCameraController.ShakeByID]Invalid shakeID in CameraShakeData. shakeID: " + shakeID);
                return;
            }

            // Resolves the camera transform in case Unity has not yet called Start, since
            // shakeRecover below moves it.
            Start();
            // If shakeID is 0, no table data is used and the current values apply.
            if (shakeID != 0)
            {
                OBDATEC.Common.CameraShakeData cameraShakeData = OBDATEC.Common.BaseData<int, OBDATEC.Common.CameraShakeData>.Data[shakeID];
                bool valid = false;
                // A table shake wins when its priority is higher than the running one, or equal
                // with a smaller ID; with priority 2 and ID 61000002 running, a priority 2 entry
                // with ID 61000001 replaces it.
                if(cameraShakeData.ShakePriority > this._currShakePriority)
                {
                    valid = true;                    
                }
                else if(cameraShakeData.ShakePriority == this._currShakePriority && shakeID < this._currShakeID)
                {
                    valid = true;
                }
                if(valid)
                {
                    // Restores the camera from the old shake first, so that shake's offset is not
                    // left in the transform.
                    this.shakeRecover();
                    this.ShakeDecay = cameraShakeData.ShakeDecay;
                    this.ShakeIntensity = cameraShakeData.ShakeIntensity;
                    this.ShakeRotaX = cameraShakeData.ShakeRotaX;
                    this.ShakeRotaY = cameraShakeData.ShakeRotaY;
                    this.ShakeRotaZ = cameraShakeData.ShakeRotaZ;
                    this.ShakeMultiplier = expansionPara; 
                    // Starting intensity is the base intensity times the caller's factor, e.g.
                    // 0.0135 * 2 = 0.027.
                    this._currentShakeIntensity = this.ShakeIntensity * this.ShakeMultiplier;

                    // initShakePara zeroes the priority and ID, so they are stored only after it.
                    initShakePara();

                    this._currShakePriority = cameraShakeData.ShakePriority;
                    this._currShakeID = shakeID;
                    IsShake = true;
                }
                
            }
            else
            {
                this.shakeRecover();
                this.ShakeMultiplier = expansionPara; 
                this._currentShakeIntensity = this.ShakeIntensity * this.ShakeMultiplier;

                initShakePara();
                IsShake = true;
            }
        }

        #region Test

        /// <summary>
        /// Fixed parameters with no rotation: intensity 2 decaying by 0.002 lasts about 1000 frames
        /// when expansionPara is 1.
        /// </summary>
        public void ShakeNoRotateTest(float expansionPara = 1f)
        {
            Start();
            shakeRecover();

            ShakeDecay = 0.002f;
            ShakeIntensity = 2f;
           
            ShakeRotaX = 0f;
            ShakeRotaY = 0f;
            ShakeRotaZ = 0f;

            this.ShakeMultiplier = expansionPara; 
            this._currentShakeIntensity = this.ShakeIntensity * this.ShakeMultiplier;

            initShakePara();
            IsShake = true;
        }

        #endregion

        private void Start()
        {
            // The lookup runs only once; Camera.main is tried first, then the intro controller's
            // camera.
            if (!_isStart)
            {
                _isStart = true;
                
                if (Camera.main != null)
                {
                    this._transform = Camera.main.transform;
                }
                else if (IntroCameraController.Instance.MainCamera != null)
                {
                    this._transform = IntroCameraController.Instance.MainCamera.transform;
                }
            }
        }

        private void LateUpdate()
        {
            if (_currentShakeIntensity > 0)
            {
                // Removing last frame's offset before adding a new one keeps offsets from
                // accumulating, so the camera stays centred on its base position.
                _transform.position -= _prePosiDiff;
                _prePosiDiff = Random.insideUnitSphere * _currentShakeIntensity;
                _transform.position += _prePosiDiff;
                _posiDiff = _prePosiDiff;

                // Post-multiplying by the inverse undoes last frame's rotation offset before the
                // new one is applied.
                _transform.rotation *= Quaternion.Inverse(_preRotaDiff);
                
                _preRotaDiff = Quaternion.Euler(new Vector3(
                    Random.Range(-ShakeRotaX, ShakeRotaX) * _currentShakeIntensity,
                    Random.Range(-ShakeRotaY, ShakeRotaY) * _currentShakeIntensity,
                    Random.Range(-ShakeRotaZ, ShakeRotaZ) * _currentShakeIntensity));
                
                _transform.rotation *= _preRotaDiff;
                _rotaDiff = _preRotaDiff;

                // Linear decay; shaking continues while the value stays above zero.
                _currentShakeIntensity -= ShakeDecay;
            }
            else if (IsShake)
            {
                // Runs once after the intensity runs out, because shakeRecover clears IsShake.
                shakeRecover();
            }

            if (NormalShake)
            {
                NormalShake = false;
                this.Shake(false);
            }
            
            if (CritShake)
            {
                CritShake = false;
                this.Shake(true);
            }
        }

        private void initShakePara()
        {
            _posiDiff = Vector3.zero;
            _prePosiDiff = Vector3.zero;
            _rotaDiff = Quaternion.identity;
            _preRotaDiff = Quaternion.identity;

            this._currShakePriority = 0;
            this._currShakeID = 0;
        }

        private void shakeRecover()
        {
            IsShake = false;
            _currentShakeIntensity = 0f;

            // Undoes the last applied offset; after initShakePara these are zero and identity, so
            // a second call leaves the transform unchanged.
            _transform.position -= _posiDiff;
            _transform.rotation *= Quaternion.Inverse(_rotaDiff);
            
            _shakeRecover *= -1f;
            Singleton<UserInputManager>.Instance.CameraMediator.Axis = Vector2.up * _shakeRecover;

            initShakePara();
        }
    }
}
