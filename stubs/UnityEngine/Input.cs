// Stand-in for the Unity engine's Input, KeyCode, Touch and TouchPhase: nothing is pressed unless a test sets it through the setters here, written for this project's build.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Menu = 319
    }

    public enum TouchPhase
    {
        Began = 0,
        Ended = 3
    }

    public struct Touch
    {
    }

    // There is no device here: keys, buttons and the pointer are whatever a test sets.
    // A press or release set by a test shows in GetKeyDown/GetKeyUp (GetMouseButtonDown/Up) during
    // the first frame (Time.frameCount) that asks about it, and not after that frame.
    // The pointer is one finger on a touch screen: it counts as a touch while button 0 is held
    // and in the frame it is released, as the touch that ends is still counted in that frame.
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
        private static Vector3 s_MousePosition;
        private static Vector3 s_Acceleration;

        public static bool multiTouchEnabled { get; set; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static int touchCount
        {
            get
            {
                ButtonState pointer = Get(mouseButtons, 0);
                return Up(pointer) || pointer.held ? 1 : 0;
            }
        }

        public static bool GetKeyDown(KeyCode key) { return Down(Get(keys, key)); }

        public static bool GetMouseButtonUp(int button) { return Up(Get(mouseButtons, button)); }

        // Setters for tests and the start.

        public static void SetKey(KeyCode key, bool pressed) { Set(Get(keys, key), pressed); }

        public static void SetMouseButton(int button, bool pressed) { Set(Get(mouseButtons, button), pressed); }

        public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }

        public static void ResetState()
        {
            keys.Clear();
            mouseButtons.Clear();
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
