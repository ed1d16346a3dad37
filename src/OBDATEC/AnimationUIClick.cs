/*
 * Shows a click effect at a touch position on the UI camera. A lazily created shared instance is
 * parented under the camera and moved to follow the touch, and a one-shot effect is spawned at the
 * start point. Screen coordinates become camera-local positions by subtracting the screen centre
 * and multiplying by the stored scales. PlayStart stores the camera and scales that the later
 * repositioning calls reuse, so it has to run first.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    //  点击UI特效DM488
    /// </summary>
    public class AnimationUIClick : MonoBehaviour
    {
        private static AnimationUIClick _instance;

        private Vector3 _position;
        private UICamera _uiCamera;
        private float _scaleX;
        private float _scaleY;

        /// <summary>
        /// Instantiates the prefab under UI Root on first access; later reads return the same
        /// component.
        /// </summary>
        public static AnimationUIClick Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject obj = Singleton<UIPrefabManager>.Instance.InstancePrefab("ResourcesAB/CommonUINew/AnimationUI_Click", "UI Root");
                    _instance = obj.GetComponent<AnimationUIClick>();
                    return _instance;
                }
                return _instance;
            }
        }
		
		/// <summary>
		//  点击UI特效開始
		/// </summary>
		/// <param name ="position">点击坐标</param>
		/// <param name ="uiCamera">UICameraコンポーネント</param>
		/// <param name ="scaleX">X方向スケール</param>
		/// <param name ="scaleY">Y方向スケール</param>
        public void PlayStart(Vector3 position, UICamera uiCamera, float scaleX, float scaleY)
        {
            _position = position;
            _uiCamera = uiCamera;
            _scaleX = scaleX;
            _scaleY = scaleY;
            // Without a camera, nothing is moved or spawned, although the position and scales are
            // still stored.
            if (_uiCamera != null)
            {
                // Parenting to the camera makes the local positions computed below relative to
                // that camera.
                _instance.transform.parent = _uiCamera.transform;
                _setPosition();
                _playAnimationOnceEffect();
            }
        }
		
		/// <summary>
		//  点击UI特效動作
		/// </summary>
		/// <param name ="position">点击坐标</param>
        public void PlayRepeat(Vector3 position)
        {
            _position = position;
            _setPosition();
        }
		
		/// <summary>
		//  点击UI特效終了动作			 
		/// </summary>
        public void PlayEnd()
        {
            // Takes no coordinates, so it places the holder at the last stored position.
            _setPosition();
        }

        public string LoopEffectName = "E_UI_Click_Loop";
        public string OnceEffectName = "E_UI_Click_A";

        private void _playAnimationLoopEffect()
        {
            EffectController obj = EffectManager.StartEffect(Vector3.zero, Quaternion.identity, LoopEffectName);
            if (obj != null && _uiCamera != null)
            {
                // Attached to the holder at local zero, so it follows the holder whenever
                // _setPosition moves it.
                obj.transform.parent = _instance.transform;
                Vector3 pos = Vector3.zero;
                obj.transform.localPosition = pos;
            }
        }

        private void _playAnimationOnceEffect()
        {
            EffectController obj = EffectManager.StartEffect(Vector3.zero, Quaternion.identity, OnceEffectName);
            if (obj != null && _uiCamera != null)
            {
                obj.transform.parent = _uiCamera.transform;
                Vector3 pos = Vector3.zero;
                // On a 1280x720 screen with both scales at 1, a touch at (1000, 500) gives the
                // local position (360, 140).
                pos.x = (_position.x - Screen.width * 0.5F) * _scaleX;
                pos.y = (_position.y - Screen.height * 0.5F) * _scaleY;
                obj.transform.localPosition = pos;
            }
        }

        private void _setPosition()
        {
            Vector3 pos = Vector3.zero;
            // The same centre-offset conversion as the one-shot effect, applied to the holder
            // itself.
            pos.x = (_position.x - Screen.width * 0.5F) * _scaleX;
            pos.y = (_position.y - Screen.height * 0.5F) * _scaleY;
            _instance.transform.localPosition = pos;
        }
    }
}
