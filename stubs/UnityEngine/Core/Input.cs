// Stand-in for UnityEngine.Input, Touch and Screen: the host sets the values as a player's input.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Plain values the host sets, starting at 1136 by 640; in Unity these report the real
        /// display and can't be assigned.
        /// </summary>
        public static int width { get; set; } = 1136;
        public static int height { get; set; } = 640;
        public static float dpi { get; set; } = 326.0f;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        static readonly List<Touch> s_touches = new List<Touch>();

        /// <summary>
        /// Set by the host here; Unity's is read-only and follows the real pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static int touchCount
        {
            get { return s_touches.Count; }
        }

        public static Touch[] touches
        {
            get { return s_touches.ToArray(); }
        }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetMouseButton(int button) { return s_held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_up.Contains(KeyCode.Mouse0 + button); }

        /// <summary>The host presses or releases a key or mouse button for the coming frame.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && s_held.Add(key))
            {
                s_down.Add(key);
            }
            else if (!down && s_held.Remove(key))
            {
                s_up.Add(key);
            }
        }

        /// <summary>The host sets the touches of the coming frame.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            s_touches.Clear();
            s_touches.AddRange(touches);
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
