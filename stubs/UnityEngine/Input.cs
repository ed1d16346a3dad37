// Stand-in for UnityEngine.Input (the Unity engine is not here): no device; keys, the mouse and
// touches are whatever a test sets through the Set*/Press* members; "Down/Up" read true in the one frame after.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public partial struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        LeftBracket = 91, RightBracket = 93,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static partial class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        // The frame in which each key reads Down/Up.
        private static readonly Dictionary<KeyCode, int> s_down = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> s_up = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        private static readonly List<Touch> s_touches = new List<Touch>();

        public static Vector3 mousePosition;
        public static bool multiTouchEnabled = true;

        /// <summary>
        /// Down/Up hold only in the next frame after a test pressed or released the key (as a key
        /// pressed between frames is seen by the next frame's Update).
        /// </summary>
        private static bool InFrame(Dictionary<KeyCode, int> keys, KeyCode key)
        {
            int frame;
            return keys.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        public static void PressKey(KeyCode key) { s_held.Add(key); s_down[key] = Time.frameCount + 1; }
        public static void ReleaseKey(KeyCode key) { s_held.Remove(key); s_up[key] = Time.frameCount + 1; }
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }
        /// <summary>No key, axis or touch left over (the frame count starts again).</summary>
        internal static void Reset() { s_held.Clear(); s_down.Clear(); s_up.Clear(); s_axes.Clear(); s_touches.Clear(); }
        public static void SetTouches(params Touch[] touches) { s_touches.Clear(); s_touches.AddRange(touches); }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return InFrame(s_down, key); }
        public static bool GetKeyUp(KeyCode key) { return InFrame(s_up, key); }
        public static bool GetMouseButton(int button) { return s_held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }
        public static int touchCount { get { return s_touches.Count; } }
        public static Touch[] touches { get { return s_touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_touches[index]; }
        public static bool anyKey { get { return s_held.Count > 0; } }
        public static bool anyKeyDown { get { return s_down.ContainsValue(Time.frameCount); } }
    }
}
