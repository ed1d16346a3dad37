/*
 * Relays camera input to subscribers. Callers push a zoom value, an axis value, an NGUI axis value
 * or a back-behind request, and each one goes to whichever handlers are registered at that moment.
 * Nothing is stored, because the setters only publish, so a value pushed with no subscribers is
 * dropped. Both axis channels pass through the same clamp before delivery.
 */
using UnityEngine;
using System;

namespace Zenlebex.Framework
{
    public class BaseCameraMediator : ICameraMediator
    {
        private Action<float> _zoomEvent;
        private Action<Vector2> _axisEvent;
        private Action<Vector2> _axisNGUIEvent;
        private Action _backBehindEvent;
        /// <summary>
        /// Half-width of the clamp box shared by both axis channels; each component is held within
        /// [-AxisDifMax, AxisDifMax].
        /// </summary>
        public float AxisDifMax = 10.0f;
        #region ICameraMediator implementation
        public void AddZoomEvent(Action<float> action)
        {
            // Each channel is a multicast delegate, so a handler added twice runs twice per
            // publish, and each removal takes off one occurrence.
            _zoomEvent += action;
        }
        public void AddAxisEvent(Action<Vector2> action)
        {
            _axisEvent += action;
        }
        public void AddAxisNGUIEvent(Action<Vector2> action)
        {
            _axisNGUIEvent += action;
        }
        public void AddBackBehindEvent(Action action)
        {
            _backBehindEvent += action;
        }
        public void RemoveZoomEvent(Action<float> action)
        {
            _zoomEvent -= action;
        }
        public void RemoveAxisEvent(Action<Vector2> action)
        {
            _axisEvent -= action;
        }
        public void RemoveAxisNGUIEvent(Action<Vector2> action)
        {
            _axisNGUIEvent -= action;
        }
        public void RemoveBackBehindEvent(Action action)
        {
            _backBehindEvent -= action;
        }
        public void BackBehind()
        {
            if (_backBehindEvent != null)
            {
                _backBehindEvent();
            }
        }
        /// <summary>
        /// Write-only: the zoom value is forwarded as given, with no clamp, unlike the two axis
        /// channels.
        /// </summary>
        public float Zoom
        {
            set
            {
                if (_zoomEvent != null)
                {
                    _zoomEvent(value);
                }
            }
        }
        public Vector2 Axis
        {
            set
            {
                if (_axisEvent != null)
                {
                    _axisEvent(limitVector(value));
                }
            }
        }
        public Vector2 AxisNGUI
        {
            set
            {
                if (_axisNGUIEvent != null)
                {
                    _axisNGUIEvent(limitVector(value));
                }
            }
        }
        /// <summary>
        /// Clamps x and y separately rather than scaling the vector, so the direction can change.
        /// With AxisDifMax 10, (15, -3) becomes (10, -3) and (-12, 20) becomes (-10, 10).
        /// </summary>
        private Vector2 limitVector(Vector2 input)
        {
            float min = AxisDifMax * -1f;
            Vector2 result = input;
            if (result.x > AxisDifMax)
            {
                result.x = AxisDifMax;
            }
            else if (result.x < min)
            {
                result.x = min;
            }
            if (result.y > AxisDifMax)
            {
                result.y = AxisDifMax;
            }
            else if (result.y < min)
            {
                result.y = min;
            }
            return result;
        }
        #endregion
    }
}
