// Stand-in for the Unity Input System package (controls): not the project's own code.
// The host presses and releases buttons and sets sticks before a frame; "this frame" means the
// next frame Host.Step runs.
namespace UnityEngine.InputSystem.Controls
{
    public abstract class InputControl
    {
        protected InputControl(string name) { this.name = name; }
        public string name { get; }
        public string path => "/" + name;
        public abstract object ReadValueAsObject();
        public abstract bool IsActuated();
    }

    public class ButtonControl : InputControl
    {
        private bool held;
        private int pressFrame = -1, releaseFrame = -1;

        public ButtonControl(string name) : base(name) { }

        public virtual bool isPressed => held;
        public virtual bool wasPressedThisFrame => pressFrame == Time.frameCount;
        public virtual bool wasReleasedThisFrame => releaseFrame == Time.frameCount;
        public float ReadValue() => isPressed ? 1f : 0f;
        public override object ReadValueAsObject() => ReadValue();
        public override bool IsActuated() => isPressed;

        /// <summary>Host: the button goes down, for the next frame.</summary>
        public void Press() { if (held) return; held = true; pressFrame = Time.frameCount + 1; }
        /// <summary>Host: the button comes up, for the next frame.</summary>
        public void Release() { if (!held) return; held = false; releaseFrame = Time.frameCount + 1; }
    }

    public class Vector2Control : InputControl
    {
        private Vector2 value;
        public Vector2Control(string name) : base(name) { }
        public Vector2 ReadValue() => value;
        public override object ReadValueAsObject() => value;
        public override bool IsActuated() => value.sqrMagnitude > 0f;
        /// <summary>Host: sets the value.</summary>
        public void Set(Vector2 v) => value = v;
    }
}
