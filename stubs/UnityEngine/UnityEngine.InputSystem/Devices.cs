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
        /// <summary>The control at a path's last part ("leftStick", "leftArrow"), or null.</summary>
        public InputControl this[string name] => controls.TryGetValue(name, out var c) ? c : null;
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; internal set; } = new Mouse();
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public Vector2Control position { get; }
        public Vector2Control scroll { get; }
        public Mouse()
        {
            leftButton = Add(new ButtonControl("leftButton")); rightButton = Add(new ButtonControl("rightButton"));
            middleButton = Add(new ButtonControl("middleButton"));
            position = Add(new Vector2Control("position")); scroll = Add(new Vector2Control("scroll"));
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
            public override bool wasReleasedThisFrame => Keys.Any(k => k.wasReleasedThisFrame) && !isPressed;
        }

        public static Keyboard current { get; internal set; } = new Keyboard();
        public ButtonControl anyKey { get; }
        public ButtonControl enterKey { get; }
        public ButtonControl escapeKey { get; }
        public ButtonControl spaceKey { get; }
        public ButtonControl tabKey { get; }
        public ButtonControl leftArrowKey { get; }
        public ButtonControl rightArrowKey { get; }
        public ButtonControl upArrowKey { get; }
        public ButtonControl downArrowKey { get; }
        public Keyboard()
        {
            anyKey = Add(new AnyKeyControl(this));
            enterKey = Add(new ButtonControl("enter")); escapeKey = Add(new ButtonControl("escape"));
            spaceKey = Add(new ButtonControl("space")); tabKey = Add(new ButtonControl("tab"));
            leftArrowKey = Add(new ButtonControl("leftArrow")); rightArrowKey = Add(new ButtonControl("rightArrow"));
            upArrowKey = Add(new ButtonControl("upArrow")); downArrowKey = Add(new ButtonControl("downArrow"));
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; } = new Gamepad();
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public Vector2Control leftStick { get; }
        public Vector2Control rightStick { get; }
        public Vector2Control dpad { get; }
        public Gamepad()
        {
            buttonSouth = Add(new ButtonControl("buttonSouth")); buttonEast = Add(new ButtonControl("buttonEast"));
            buttonWest = Add(new ButtonControl("buttonWest")); buttonNorth = Add(new ButtonControl("buttonNorth"));
            startButton = Add(new ButtonControl("start")); selectButton = Add(new ButtonControl("select"));
            leftStick = Add(new Vector2Control("leftStick")); rightStick = Add(new Vector2Control("rightStick"));
            dpad = Add(new Vector2Control("dpad"));
        }
    }

    public static class InputSystem
    {
        /// <summary>Host: fresh devices with nothing pressed (Host.Reset calls it).</summary>
        public static void ResetDevices()
        {
            Mouse.current = new Mouse(); Keyboard.current = new Keyboard(); Gamepad.current = new Gamepad();
        }

        /// <summary>The control a binding path such as "&lt;Gamepad&gt;/leftStick" names, or null.</summary>
        internal static InputControl FindControl(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            int slash = path.IndexOf('/');
            if (slash < 0) return null;
            var device = path.Substring(0, slash).Trim('<', '>');
            var control = path.Substring(slash + 1);
            InputDevice d = device == "Mouse" ? Mouse.current : device == "Keyboard" ? Keyboard.current : device == "Gamepad" ? (InputDevice)Gamepad.current : null;
            return d?[control];
        }
    }
}
