/*
 * Drives a virtual movement stick: a press places or anchors the knob, and drags move it within a
 * fixed radius. The knob's local offset is written, raw or normalized, to the shared joystick
 * mediator from UserInputManager. On release the offset is zeroed and the knob returns; in
 * arbitrary mode the stick follows the touch and fades out while idle. Awake must find the first
 * child and its Center before any touch event, and the mediator's IsPressed flag follows the press
 * state. Visibility broadcasts for the all-view and operate-view types show or hide every child
 * widget and collider.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using OBDATEC;

namespace Zenlebex.Framework
{
    [AddComponentMenu("Zenlebex/Input/Joystick Controller")]
    public class JoystickController : MonoBehaviour
    {
        #region properties

        private Vector3 _scale = Vector3.one;
        /// <summary>
        /// Knob travel limit in local units; it is also the divisor when IsNormalize is set.
        /// </summary>
        private float _radius = 40f;
        private float _deadZone = 2f;
        private Vector3 _userInitTouchPos = Vector3.zero;
        private float _fadeOutAlpha = 0.2f;
        private float _fadeOutDelay = 1f;
        private float _fadeInDouration = 0.25f;
        private float _fadeInAlpha = 1f;

        private Transform _joystickCenter;
        private UIWidget _widgetToFade;
        private Transform _widgetToCenter;

        private IJoystickMediator _joystickMeditor;

        private bool _isVisible;
        private UIWidget[] _widgets;
        private Collider[] _colliders;

        /// <summary>
        /// When true, each press moves the whole stick to the touch point, and the stick fades out
        /// between uses.
        /// </summary>
        public bool IsArbitrary = true;
        /// <summary>
        /// When true, Offset is the local offset divided by _radius, so its length is at most 1;
        /// otherwise it is in local units, up to _radius.
        /// </summary>
        public bool IsNormalize;
        #endregion

        #region overwrite

        //this is unity engine's NGUI event driven, don't remove or rename the paramter
        public void OnPress(bool pressed)
        {
            if (_joystickCenter != null)
            {
                if (pressed)
                {
                    if (MainPlayerAutoMove.Instance != null)
                    {
                        // A touch on the stick cancels the player's automatic movement before
                        // manual control begins.
                        MainPlayerAutoMove.Instance.CancalAutoMove();
                    }
                    _joystickMeditor.IsPressed = true;
                    // Stops a pending fade-out so it cannot dim the stick mid-press.
                    StopAllCoroutines();
                    Ray touch = UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition);
                    float dis = 0f;
                    Vector3 point3D = touch.GetPoint(dis);
                    point3D.z = 0;
                    if (IsArbitrary && _widgetToCenter != null)
                    {
                        _userInitTouchPos = point3D;
                        TweenAlpha.Begin(_widgetToFade.gameObject, _fadeInDouration, _fadeInAlpha).method = UITweener.Method.EaseIn;
                        _widgetToCenter.position = _userInitTouchPos;
                    }
                    else
                    {
                        _userInitTouchPos = _joystickCenter.position;
                        // A zero drag writes the current knob offset to the mediator at once.
                        OnDrag(Vector2.zero);
                    }
                }
                else
                {
                    _joystickMeditor.IsPressed = false;
                    ResetJoystick();
                }
            }
        }

		public void Disable(){
			// Deactivating the object runs OnDisable, which removes the visibility subscription.
			this.gameObject.SetActive (false);
		}

        void Awake()
        {
            _userInitTouchPos = Vector3.zero;
            _widgetToCenter = this.transform.GetChild(0);
            if (_widgetToCenter != null)
            {
                _widgetToFade = _widgetToCenter.GetComponent<UIWidget>();
                _joystickCenter = _widgetToCenter.FindChild(@"Center");
            }
            // Fetched once in Awake, unlike the UI event subscription, which follows enable and
            // disable.
            _joystickMeditor = Singleton<UserInputManager>.Instance.JoystickMediator;
            _isVisible = true;
            _widgets = this.GetComponentsInChildren<UIWidget>();
            _colliders = this.GetComponentsInChildren<Collider>();
        }

        void Start()
        {
            if (IsArbitrary)
            {
                StartCoroutine(fadeOutJoystick());
            }
        }

        void OnEnable()
        {
            Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
        }

        void OnDisable()
        {
            if (Singleton<UserInputManager>.IsExistInstance)
            {
                Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            }
        }
        #endregion

        #region method

        private IEnumerator fadeOutJoystick()
        {
            yield return new WaitForSeconds(_fadeOutDelay);
            if (_widgetToCenter != null)
            {
                TweenAlpha.Begin(_widgetToFade.gameObject, _fadeOutDelay, _fadeOutAlpha).method = UITweener.Method.EaseOut;
            }
        }

        //this is unity engine's NGUI event driven, don't remove or rename the paramter
        private void OnDrag(Vector2 delta)
        {
			Ray touch = UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition);
            float dis = 0f;
            Vector3 point3D = touch.GetPoint(dis);
            Vector3 pos= point3D - _userInitTouchPos;
            if (pos.x != 0f || pos.y != 0f)
            {
                pos = _joystickCenter.InverseTransformDirection(pos);
                pos.Scale(_scale);
                pos = _joystickCenter.TransformDirection(pos);
                pos.z = 0;
            }
            _joystickCenter.position = _userInitTouchPos + pos ;
            Vector3 centerPosition = _joystickCenter.position;
            centerPosition.z = 0;
            // z is flattened before the local offset is measured, so only x and y count toward the
            // radius.
            _joystickCenter.position = centerPosition;
            float m = _joystickCenter.localPosition.magnitude;
            if (m > _radius)
            {
                // Local (30, 40) has length 50 and becomes (24, 32) with a radius of 40.
                _joystickCenter.localPosition = Vector3.ClampMagnitude(_joystickCenter.localPosition, _radius);
            }
            _joystickMeditor.Offset = _joystickCenter.localPosition;
            if (IsNormalize)
            {
				// With radius 40 and dead zone 2, InverseLerp(40, 2, 1) is (1 - 40) / (2 - 40),
				// about 1.03, which is clamped to 1, so local (20, 0) gives (0.5, 0).
				_joystickMeditor.Offset = (_joystickCenter.localPosition/_radius) * Mathf.InverseLerp(_radius, _deadZone, 1f);
            }
        }

        private void ResetJoystick()
        {
            // On release, the reported movement is zero whatever happens to the knob afterwards.
            _joystickMeditor.Offset = Vector2.zero;
            _joystickCenter.position = _userInitTouchPos;
            if (IsArbitrary)
            {
                StartCoroutine(fadeOutJoystick());
            }
            else
            {
                // In fixed mode the knob goes to the local origin and the stored anchor is
                // cleared; the next press sets the anchor again from the knob.
                _joystickCenter.localPosition = _userInitTouchPos = Vector3.zero;
            }
        }

        private void OnUIVisiable (int type,bool isVisible,string callerName)
        {
            // Only a real change of state toggles anything, so repeated identical broadcasts do
            // nothing.
            if (type == (int)UIType.AllView && _isVisible != isVisible)
            {
                _isVisible = isVisible;
                for (int i = 0; i < _widgets.Length; ++ i)
                {
                    _widgets[i].enabled = _isVisible;
                }
                for (int j = 0; j < _colliders.Length; ++j)
                {
                    _colliders[j].enabled = _isVisible;
                }
            }

			// The operate-view type toggles the same widgets and shares the same _isVisible flag,
			// so a request from either type that matches the current state is ignored.
			if (type == (int)UIType.OperateView && _isVisible != isVisible)
			{
				_isVisible = isVisible;
				for (int i = 0; i < _widgets.Length; ++ i)
				{
					_widgets[i].enabled = _isVisible;
				}
				for (int j = 0; j < _colliders.Length; ++j)
				{
					_colliders[j].enabled = _isVisible;
				}
			}
        }

        #endregion
     }
}
