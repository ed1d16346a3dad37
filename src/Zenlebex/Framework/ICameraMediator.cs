using UnityEngine;
using System;

namespace Zenlebex.Framework
{
    /// <summary>
    /// Camera input (zoom, axis, back-behind) as UserInputManager hands it out.
    /// </summary>
    public interface ICameraMediator
    {
        void AddZoomEvent(Action<float> action);
        void AddAxisEvent(Action<Vector2> action);
        void AddBackBehindEvent(Action action);
        void RemoveZoomEvent(Action<float> action);
        void RemoveAxisEvent(Action<Vector2> action);
        void RemoveBackBehindEvent(Action action);
        void BackBehind();
        float Zoom { set; }
        Vector2 Axis { set; }
        Vector2 AxisNGUI { set; }
    }
}
