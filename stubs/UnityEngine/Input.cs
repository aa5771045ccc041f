// Stand-in for UnityEngine.Input: a plain state the host sets; a press or key release counts for the next frame's Update only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<int> buttonsDown = new HashSet<int>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        static Input()
        {
            Engine.FrameUpdate += () => { buttonsDown.Clear(); keysUp.Clear(); };
        }

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        /// <summary>Host: a tap at a screen position, seen by the next frame's Update.</summary>
        public static void PressMouseButton(int button, Vector3 position)
        {
            mousePosition = position;
            buttonsDown.Add(button);
        }

        /// <summary>Host: a key let go (KeyCode.Escape is Android's back button), seen by the next frame's Update.</summary>
        public static void ReleaseKey(KeyCode key) { keysUp.Add(key); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
