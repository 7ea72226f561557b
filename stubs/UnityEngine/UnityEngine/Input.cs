// Stand-in for the Unity engine (legacy Input): not the project's own code. The host sets the
// state before a frame; what was pressed "this frame" clears after Host.Step.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9, Return = 13, Escape = 27, Space = 32, X = 120,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324,
        JoystickButton0 = 330, JoystickButton1 = 331,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static string inputString { get; set; } = "";

        /// <summary>Host: the key goes down now, for the next frame.</summary>
        public static void Press(KeyCode key) => down.Add(key);
        /// <summary>Host: sets an axis (Horizontal, Vertical, Mouse ScrollWheel, ...).</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);

        internal static void EndFrame() { down.Clear(); inputString = ""; }
        internal static void Reset() { EndFrame(); axes.Clear(); mousePosition = Vector3.zero; }
    }
}
