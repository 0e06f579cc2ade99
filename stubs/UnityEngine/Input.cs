// Stand-in for the Unity engine's Input, KeyCode, Touch and TouchPhase: nothing is pressed unless a test sets it through the setters here, written for this project's build.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    // There is no device here: keys, buttons, the pointer and touches are whatever a test sets.
    // A press or release set by a test shows in GetKeyDown/GetKeyUp (GetMouseButtonDown/Up) during
    // the first frame (Time.frameCount) that asks about it, and not after that frame.
    public static class Input
    {
        private class ButtonState
        {
            public bool held;
            public bool downPending;
            public bool upPending;
            public int downFrame = int.MinValue;
            public int upFrame = int.MinValue;
        }

        private static readonly Dictionary<KeyCode, ButtonState> keys = new Dictionary<KeyCode, ButtonState>();
        private static readonly Dictionary<int, ButtonState> mouseButtons = new Dictionary<int, ButtonState>();
        private static readonly List<Touch> touches = new List<Touch>();
        private static Vector3 s_MousePosition;
        private static Vector3 s_Acceleration;

        public static bool multiTouchEnabled { get; set; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static Vector3 acceleration { get { return s_Acceleration; } }
        public static int touchCount { get { return touches.Count; } }

        public static bool GetKeyDown(KeyCode key) { return Down(Get(keys, key)); }
        public static bool GetKeyUp(KeyCode key) { return Up(Get(keys, key)); }

        public static bool GetMouseButtonDown(int button) { return Down(Get(mouseButtons, button)); }
        public static bool GetMouseButtonUp(int button) { return Up(Get(mouseButtons, button)); }

        // Setters for tests and the start.

        public static void SetKey(KeyCode key, bool pressed) { Set(Get(keys, key), pressed); }

        public static void ResetState()
        {
            keys.Clear();
            mouseButtons.Clear();
            touches.Clear();
            s_MousePosition = Vector3.zero;
            s_Acceleration = Vector3.zero;
            multiTouchEnabled = false;
        }

        private static ButtonState Get<TKey>(Dictionary<TKey, ButtonState> table, TKey id)
        {
            ButtonState s;
            if (!table.TryGetValue(id, out s))
            {
                s = new ButtonState();
                table[id] = s;
            }
            return s;
        }

        private static void Set(ButtonState s, bool pressed)
        {
            if (pressed == s.held)
                return;
            s.held = pressed;
            if (pressed)
                s.downPending = true;
            else
                s.upPending = true;
        }

        private static bool Down(ButtonState s)
        {
            if (s.downPending)
            {
                s.downPending = false;
                s.downFrame = Time.frameCount;
            }
            return s.downFrame == Time.frameCount;
        }

        private static bool Up(ButtonState s)
        {
            if (s.upPending)
            {
                s.upPending = false;
                s.upFrame = Time.frameCount;
            }
            return s.upFrame == Time.frameCount;
        }
    }
}
