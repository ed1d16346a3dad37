/*
 * Turns drags on a palette sprite into a picked color. A press anchors the knob and each drag
 * moves it. The knob is kept inside a rectangle or a circle, the atlas texture under it is
 * sampled, and the color goes to the selected-color mediator. Awake must run first: it finds the
 * knob, the background and the atlas, and sizes the collider to the background. The NGUI events
 * OnPress and OnDrag share _userInitTouchPos as the world anchor that the drag offset is measured
 * from. A visibility event, subscribed while the component is enabled, switches every child widget
 * and collider on or off together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework
{
    [AddComponentMenu("Zenlebex/Input/Color Palette Controller")]
    public class ColorPaletteController : MonoBehaviour
    {
        #region properties

        /// <summary>
        /// Per-axis factor applied to the drag offset in the knob's local axes; a value of one
        /// leaves the offset unchanged.
        /// </summary>
        private Vector3 _scale = Vector3.one;
        /// <summary>
        /// Read only by the InverseLerp in CircleSelectColor; with a move area above 2, that factor
        /// clamps to 1.
        /// </summary>
        private float _deadZone = 2f;
        /// <summary>
        /// World position the knob offset is measured from; it is set again on every press.
        /// </summary>
        private Vector3 _userInitTouchPos = Vector3.zero;
        private float _fadeOutAlpha = 0.2f;
        private float _fadeOutDelay = 1f;
        private float _fadeInDouration = 0.25f;
        private float _fadeInAlpha = 1f;
        private bool _isArbitrary = false;
        /// <summary>
        /// Radius for circle mode; Awake replaces this default with half the background width.
        /// </summary>
        private float _moveArea = 40f;
        /// <summary>
        /// Reciprocals of the collider's half width and half height, so a local offset multiplied
        /// by these lands in -1..1 across the palette.
        /// </summary>
        private Vector2 _inverseHalfBound = Vector2.zero;

        private Transform _joystickCenter;
        private Transform _joystickColorPalette;
        private UIWidget _widgetToFade;
        private Transform _widgetToCenter;
       
        private ISelectedColorMeditaor _selectedColorMeditor;

        private bool _isVisible;
        private UIWidget[] _widgets;
        private BoxCollider[] _colliders;
        private BoxCollider _collider;

        private Texture2D _colorPalette;
        private UIWidget _colorPicker;
        private UISprite _colorBackground;
        private UISpriteData _backgroundData;

        /// <summary>
        /// Added to the knob after the color is sampled, so the pick uses the clamped point while
        /// the knob is drawn shifted; OnDrag rebuilds the position from the touch each time, so the
        /// shift does not build up.
        /// </summary>
        public Vector3 CenterOffset=new Vector3(0f,0.05f,0f);
        /// <summary>
        /// True selects rectangle clamping and sampling; false selects circle clamping and
        /// sampling.
        /// </summary>
        public bool IsRect=true;

        #endregion

        #region overwrite

        //this is unity engine's NGUI event driven, don't remove or rename the paramter
        public void OnPress(bool pressed)
        {
            // Without a Center child, Awake set none of the palette state, so presses are ignored.
            if (_joystickCenter != null)
            {
                if (pressed)
                {
                    _colorPicker.enabled = true;
                    // Cancels a pending fadeOutJoystick so it cannot dim the palette while it is
                    // held.
                    StopAllCoroutines();
                    // The point at distance zero is the ray origin, the touch placed on the UI
                    // camera's near plane; z is then flattened onto the UI plane.
                    Ray touch = UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition);
                    float dis = 0f;
                    Vector3 point3D = touch.GetPoint(dis);
                    point3D.z = 0;
                    if (_isArbitrary && _widgetToCenter != null)
                    {
                        _userInitTouchPos = point3D;
                        TweenAlpha.Begin(_widgetToFade.gameObject, _fadeInDouration, _fadeInAlpha).method = UITweener.Method.EaseIn;
                        _widgetToCenter.position = _userInitTouchPos;
                    }
                    else
                    {
                        _userInitTouchPos = _joystickCenter.position;
                        // With the anchor on the knob itself, a zero drag samples the color under
                        // the knob at once, so a tap picks a color without any movement.
                        OnDrag(Vector2.zero);
                    }
                }
                else
                {
                    // Hides the picker swatch and returns the knob to the anchor.
                    _colorPicker.enabled = false;
                    ResetJoystick();
                }
            }
        }

        void Awake()
        {
			CommonLogger.SetLogger(UnityLogger.Instance);
            _userInitTouchPos = Vector3.zero;
            _widgetToCenter = this.transform.GetChild(0);
            _collider = GetComponent<BoxCollider>();
            if (_widgetToCenter != null)
            {
                _widgetToFade = _widgetToCenter.GetComponent<UIWidget>();
                _joystickCenter = _widgetToCenter.FindChild(@"Center");
                _joystickColorPalette = _widgetToCenter.FindChild(@"Background");
                _colorPicker = _joystickCenter.GetComponent<UIWidget>();
                _colorPicker.enabled = false;
                _colorBackground = _joystickColorPalette.GetComponent<UISprite>();
                _backgroundData = _colorBackground.GetAtlasSprite();
                _colorPalette = _colorBackground.atlas.spriteMaterial.mainTexture as Texture2D;
                // The collider takes the background's size so its bounds are the clamp rectangle
                // and the half-bound factors derive from it; a 256-wide background gives an x
                // factor of 1/128.
                _collider.size = _colorBackground.localSize;
                _inverseHalfBound.x = Vector2.one.x / (_collider.size.x * .5f);
                _inverseHalfBound.y = Vector2.one.y / (_collider.size.y * .5f);
                _moveArea = _colorBackground.localSize.x * .5f;
            }
            _isVisible = true;
            // Collected once here, so widgets or colliders added under this object later are not
            // switched by OnUIVisiable.
            _widgets = this.GetComponentsInChildren<UIWidget>();
            _colliders = this.GetComponentsInChildren<BoxCollider>();
        }

        void Start()
        {
            if (_isArbitrary)
            {
                StartCoroutine(fadeOutJoystick());
            }
        }

        void OnEnable()
        {
            // Fetched on every enable and used by both color-selection methods; the subscription
            // made below is undone in OnDisable.
            _selectedColorMeditor = Singleton<Zenlebex.Framework.UserInputManager>.Instance.SelectedColor;
            Singleton<Zenlebex.Framework.UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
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
            // Waits for the delay, then tweens to _fadeOutAlpha over a duration equal to that same
            // delay.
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
            // Offset of the touch from the anchor, in world units.
            Vector3 pos= point3D - _userInitTouchPos;
            if (pos.x != 0f || pos.y != 0f)
            {
                // Moves into the knob's local axes so _scale applies per axis, then back to world,
                // with z dropped.
                pos = _joystickCenter.InverseTransformDirection(pos);
                pos.Scale(_scale);
                pos = _joystickCenter.TransformDirection(pos);
                pos.z = 0;
            }
            _joystickCenter.position = _userInitTouchPos + pos ;
            Vector3 centerPosition = _joystickCenter.position;
            centerPosition.z = 0;
            if (IsRect)
            {
                // Clamping happens before sampling, so the color always comes from inside the
                // palette.
                RectClampCenterPosition(centerPosition);
                RectSelectColor();
                _joystickCenter.position = _joystickCenter.position + CenterOffset;
            }
            else
            {
                CircleClampCenterPosition(centerPosition);
                CircleSelectColor();
                _joystickCenter.position = _joystickCenter.position + CenterOffset;
            }
        }

        private void ResetJoystick()
        {
            _joystickCenter.position = _userInitTouchPos;
            if (_isArbitrary)
            {
                StartCoroutine(fadeOutJoystick());
            }
        }

        private void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            // Acts only on the all-view type and only on a real change, so repeated identical
            // broadcasts do nothing.
            if (type == (int)UIType.AllView && _isVisible != isVisible)
            {
                _isVisible = isVisible;
                for (int i = 0; i < _widgets.Length; ++i)
                {
                    _widgets[i].enabled = _isVisible;
                }
                for (int j = 0; j < _colliders.Length; ++j)
                {
                    _colliders[j].enabled = _isVisible;
                }
            }
        }

        private void RectClampCenterPosition(Vector3 position)
        {
            // The bounds are in world space; x and y are clamped to the collider's extents, and z
            // stays at zero from OnDrag.
            if (!_collider.bounds.Contains(position))
            {
                position.x = Mathf.Clamp(position.x, _collider.bounds.min.x, _collider.bounds.max.x);
                position.y = Mathf.Clamp(position.y, _collider.bounds.min.y, _collider.bounds.max.y);
            }
            _joystickCenter.position = position;
        }

        private void RectSelectColor()
        {
            Vector2 coordinate = Vector2.one;
            // Maps the local offset to 0..1 and then to pixels. With the sizes above and a 256x128
            // sprite, (0.5, -0.5) becomes (0.75, 0.25), which is pixel (192, 32) of the sprite.
            coordinate.x = _joystickCenter.localPosition.x * _inverseHalfBound.x;
            coordinate.y = _joystickCenter.localPosition.y * _inverseHalfBound.y;
            // Shifts -1..1 to 0..2, and the halving below gives 0..1 across the sprite.
            coordinate += Vector2.one;
            coordinate *= 0.5f;
            float width = _backgroundData.width;
            float height = _backgroundData.height;
            width *= coordinate.x;
            height *= coordinate.y;
            // GetPixel counts rows from the texture bottom, while the sprite rect's y is counted
            // from the top. With a 512-high atlas, sprite y 0, height 128 and coordinate.y 0.25,
            // the row is 512 - 0 - 128 + 32 = 416.
            Color selectedColor = _colorPalette.GetPixel(_backgroundData.x + (int)width, _colorPalette.height - _backgroundData.y - _backgroundData.height + (int)height);
            // Forces full opacity whatever the texel's own alpha.
            selectedColor.a = 1;
            _colorPicker.color = selectedColor;
            // Sent on every drag step, not only when the touch is released.
            _selectedColorMeditor.SelectedHairColor(selectedColor);
        }

        private void CircleClampCenterPosition(Vector3 position)
        {
            _joystickCenter.position = position;
            // Measured in local space, relative to the palette center; local (60, 80) has
            // magnitude 100 and, with an area of 40, is cut to (24, 32).
            float m = _joystickCenter.localPosition.magnitude;
            if (m > _moveArea)
            {
                _joystickCenter.localPosition = Vector3.ClampMagnitude(_joystickCenter.localPosition, _moveArea);
            }
        }

        private void CircleSelectColor()
        {
            // Local position divided by the radius gives -1..1 on each axis, which is then mapped
            // to 0..1. For example, local (20, 0) with an area of 40 gives 0.5, which becomes 0.75
            // across the sprite width. The Vector2 cast drops z.
            Vector2 coordinate =(Vector2) ((_joystickCenter.localPosition/_moveArea) * Mathf.InverseLerp(_moveArea, this._deadZone, 1f));
            coordinate += Vector2.one;
            coordinate *= 0.5f;
            float width = _backgroundData.width;
            float height = _backgroundData.height;
            width *= coordinate.x;
            height *= coordinate.y;
            Color selectedColor = _colorPalette.GetPixel(_backgroundData.x + (int)width, _colorPalette.height - _backgroundData.y - _backgroundData.height + (int)height);
            selectedColor.a = 1;
            _colorPicker.color = selectedColor;
            _selectedColorMeditor.SelectedHairColor(selectedColor);
        }

        #endregion
     }
}
