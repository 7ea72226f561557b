// Stand-in for the Unity Input System package (controls): not the project's own code.
// The host presses and releases buttons and sets sticks before a frame; "this frame" means the
// next frame Host.Step runs. A change performs (or cancels) the enabled actions bound to the control.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem.Controls
{
    public abstract class InputControl
    {
        protected InputControl(string name) { this.name = name; }
        public string name { get; }
        internal abstract object Value { get; }
        public abstract bool IsActuated();
    }

    public class ButtonControl : InputControl
    {
        private bool held;
        private int pressFrame = -1;

        public ButtonControl(string name) : base(name) { }

        public virtual bool isPressed => held;
        public virtual bool wasPressedThisFrame => pressFrame == Time.frameCount;
        internal override object Value => held ? 1f : 0f;
        public override bool IsActuated() => isPressed;

        /// <summary>Host: the button goes down, for the next frame.</summary>
        public void Press()
        {
            if (held) return;
            held = true;
            pressFrame = Time.frameCount + 1;
            InputSystem.Changed(this);
        }
        /// <summary>Host: the button comes up.</summary>
        public void Release()
        {
            if (!held) return;
            held = false;
            InputSystem.Changed(this);
        }
    }

    public class Vector2Control : InputControl
    {
        private Vector2 value;
        public Vector2Control(string name) : base(name) { }
        internal override object Value => value;
        public override bool IsActuated() => value.sqrMagnitude > 0f;
        /// <summary>Host: sets the value (a stick pushed, or let go with zero).</summary>
        public void Set(Vector2 v)
        {
            value = v;
            InputSystem.Changed(this);
        }
    }

    /// <summary>A "2DVector" composite: Up, Down, Left and Right buttons read as one vector.</summary>
    internal sealed class Vector2Composite : InputControl
    {
        internal readonly Dictionary<string, string> parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal Vector2Composite(string name) : base(name) { }
        private bool Pressed(string part) => parts.TryGetValue(part, out var path) && InputSystem.FindControl(path)?.IsActuated() == true;
        internal bool Has(InputControl control) => parts.Values.Any(p => InputSystem.FindControl(p) == control);
        internal override object Value =>
            new Vector2((Pressed("Right") ? 1f : 0f) - (Pressed("Left") ? 1f : 0f), (Pressed("Up") ? 1f : 0f) - (Pressed("Down") ? 1f : 0f)).normalized;
        public override bool IsActuated() => parts.Keys.Any(Pressed);
    }
}
