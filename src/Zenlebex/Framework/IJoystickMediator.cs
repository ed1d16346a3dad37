/*
 * The pressed and offset events come with matching read-write properties, so callers can either
 * subscribe to the Add and Remove pairs or read the joystick state directly.
 */
using UnityEngine;
using System;

namespace Zenlebex.Framework
{
    /// <summary>
    /// Joystick state (pressed, offset) as UserInputManager hands it out.
    /// </summary>
    public interface IJoystickMediator
    {
        void AddPressedEvent(Action<bool> action);
        void AddOffsetEvent(Action<Vector2> action);
        void RemovePressedEvent(Action<bool> action);
        void RemoveOffsetEvent(Action<Vector2> action);
        bool IsActive { get; set; }
        bool IsAutoWalk { get; set; }
        bool IsPressed { get; set; }
        Vector2 Offset { get; set; }
        void ResetFlag();
    }
}
