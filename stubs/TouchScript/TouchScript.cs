// Stand-in for the TouchScript input library: the touch manager's events, touch points and their
// event arguments. No touch input exists here, so the events only fire when something raises them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript
{
    public interface ITouch
    {
        Vector2 Position { get; }
        Vector2 PreviousPosition { get; }
    }

    public interface ITouchManager
    {
        event EventHandler<TouchEventArgs> TouchesBegan;
        event EventHandler<TouchEventArgs> TouchesMoved;
        event EventHandler<TouchEventArgs> TouchesEnded;
        event EventHandler<TouchEventArgs> TouchesCancelled;
    }

    public class TouchEventArgs : EventArgs
    {
        private static TouchEventArgs s_cached;

        public IList<ITouch> Touches { get; private set; }

        // One instance is reused for every event, as the touch manager does.
        public static TouchEventArgs GetCachedEventArgs(IList<ITouch> touches)
        {
            if (s_cached == null)
            {
                s_cached = new TouchEventArgs();
            }
            s_cached.Touches = touches;
            return s_cached;
        }
    }

    public sealed class TouchManager : MonoBehaviour, ITouchManager
    {
        private static TouchManager s_instance;

        public event EventHandler<TouchEventArgs> TouchesBegan;
        public event EventHandler<TouchEventArgs> TouchesMoved;
        public event EventHandler<TouchEventArgs> TouchesEnded;
        public event EventHandler<TouchEventArgs> TouchesCancelled;

        public static ITouchManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<TouchManager>();
                }
                return s_instance;
            }
        }
    }
}

namespace TouchScript.Gestures
{
    // Nothing of this namespace is called; this type lets "using TouchScript.Gestures;" resolve.
    public static class NamespaceDoc { }
}

namespace TouchScript.Gestures.TransformGestures
{
    // Nothing of this namespace is called; this type lets the using directive resolve.
    public static class NamespaceDoc { }
}

namespace TouchScript.Layers
{
    // Nothing of this namespace is called; this type lets "using TouchScript.Layers;" resolve.
    public static class NamespaceDoc { }
}

namespace TouchScript.InputSources.InputHandlers
{
    // Nothing of this namespace is called; this type lets the using directive resolve.
    public static class NamespaceDoc { }
}
