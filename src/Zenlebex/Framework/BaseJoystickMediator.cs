/*
 * Publishes joystick press state and stick offset to subscribers and also remembers the last value
 * written, so the current state can be read back at any time. IsActive can mute publishing without
 * losing the stored values.
 */
using UnityEngine;
using System;
using Zenlebex.Framework;

namespace Zenlebex.Framework
{
    public class BaseJoystickMediator : IJoystickMediator
    {
        private Action<bool> _pressedEvent;
        private Action<Vector2> _offsetEvent;

        /// <summary>
        /// Last value written to IsPressed. It is updated even while inactive, so the getter can
        /// report input that subscribers never received.
        /// </summary>
        private bool _postIsPressed;
        private Vector2 _postOffset = Vector2.zero;

        private bool _isActive = true;

        #region IJoystickMediator implementation

        public void AddPressedEvent(Action<bool> action)
        {
            _pressedEvent += action;
        }

        public void AddOffsetEvent(Action<Vector2> action)
        {
            _offsetEvent += action;
        }

        public void RemovePressedEvent(Action<bool> action)
        {
            _pressedEvent -= action;
        }

        public void RemoveOffsetEvent(Action<Vector2> action)
        {
            _offsetEvent -= action;
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
            }
        }

        /// <summary>
        /// Plain stored flag; nothing in this class reads it.
        /// </summary>
        public bool IsAutoWalk
        {
            get;
            set;
        }

        public bool IsPressed
        {
            get
            {
                return _postIsPressed;
            }
            set
            {
                // Subscribers hear the new value only while active, but the value is stored either
                // way on the next line.
                if ((_pressedEvent != null) && (IsActive))
                {
                    _pressedEvent(value);
                }
                _postIsPressed = value;
            }
        }

        public Vector2 Offset
        {
            get
            {
                return _postOffset;
            }
            set
            {
                if ((_offsetEvent != null) && (IsActive))
                {
                    _offsetEvent(value);
                }
                _postOffset = value;
            }
        }

        /// <summary>
        /// Only turns publishing back on; the stored press and offset values stay as they were.
        /// </summary>
        public void ResetFlag()
        {
            _isActive = true;
        }

        #endregion
    }
}
