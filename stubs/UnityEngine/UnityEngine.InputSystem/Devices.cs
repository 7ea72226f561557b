// Stand-in for the Unity Input System package (Mouse, Keyboard, Gamepad): not the project's own
// code. A desktop with all three; the host drives their controls (see Controls.cs).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputDevice
    {
        internal readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>();
        protected T Add<T>(T control) where T : InputControl { controls[control.name] = control; return control; }
    }

    public class Mouse : InputDevice
    {
        /// <summary>
        /// A fresh device always exists in this stub; in Unity, current is null when no such device
        /// is connected.
        /// </summary>
        public static Mouse current { get; internal set; } = new Mouse();
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public Mouse()
        {
            leftButton = Add(new ButtonControl("leftButton"));
            rightButton = Add(new ButtonControl("rightButton"));
            middleButton = Add(new ButtonControl("middleButton"));
        }
    }

    public class Keyboard : InputDevice
    {
        private sealed class AnyKeyControl : ButtonControl
        {
            private readonly Keyboard keyboard;
            public AnyKeyControl(Keyboard k) : base("anyKey") { keyboard = k; }
            private IEnumerable<ButtonControl> Keys => keyboard.controls.Values.OfType<ButtonControl>().Where(c => c != this);
            public override bool isPressed => Keys.Any(k => k.isPressed);
            public override bool wasPressedThisFrame => Keys.Any(k => k.wasPressedThisFrame);
        }

        public static Keyboard current { get; internal set; } = new Keyboard();
        public ButtonControl anyKey { get; }
        public ButtonControl enterKey { get; }
        /// <summary>Host: a key by its control name ("leftArrow", "space", ...).</summary>
        public ButtonControl this[string key] => controls.TryGetValue(key, out var c) ? (ButtonControl)c : Add(new ButtonControl(key));
        public Keyboard()
        {
            anyKey = Add(new AnyKeyControl(this));
            enterKey = Add(new ButtonControl("enter"));
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; } = new Gamepad();
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl startButton { get; }
        public Vector2Control leftStick { get; }
        public Vector2Control dpad { get; }
        public Gamepad()
        {
            buttonSouth = Add(new ButtonControl("buttonSouth"));
            buttonEast = Add(new ButtonControl("buttonEast"));
            startButton = Add(new ButtonControl("start"));
            leftStick = Add(new Vector2Control("leftStick"));
            dpad = Add(new Vector2Control("dpad"));
        }
    }

    public static class InputSystem
    {
        internal static readonly List<InputAction> actions = new List<InputAction>();

        /// <summary>Host: fresh devices with nothing pressed, and no actions (Host.Reset calls it).</summary>
        internal static void ResetDevices()
        {
            Mouse.current = new Mouse(); Keyboard.current = new Keyboard(); Gamepad.current = new Gamepad();
            actions.Clear();
        }

        /// <summary>The control a binding path such as "&lt;Gamepad&gt;/leftStick" names, or null.</summary>
        internal static InputControl FindControl(string path)
        {
            int slash = path.IndexOf('/');
            if (slash < 0) return null;
            var device = path.Substring(0, slash).Trim('<', '>');
            // Device and control names match case-sensitively in this stub, while Unity's control
            // paths match regardless of case.
            InputDevice d = device == "Mouse" ? Mouse.current : device == "Keyboard" ? Keyboard.current : device == "Gamepad" ? (InputDevice)Gamepad.current : null;
            // Any keyboard path resolves here, creating the key on first use, whereas Unity's
            // InputSystem.FindControl gives null for a path that names no control.
            if (d is Keyboard k) return k[path.Substring(slash + 1)];
            return d != null && d.controls.TryGetValue(path.Substring(slash + 1), out var c) ? c : null;
        }

        internal static void Changed(InputControl control)
        {
            foreach (var a in actions.ToArray()) a.ControlChanged(control);
        }
    }
}
