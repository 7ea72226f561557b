// Stand-in for the Unity Input System package (InputAction, InputActionMap, InputActionAsset):
// not the project's own code. An enabled action reads its bound device controls (a 2D vector
// composite binds four buttons as one); when one of them becomes actuated it is performed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public class InputAction : IDisposable
    {
        public struct CallbackContext { }

        private readonly List<string> bindings = new List<string>();
        private readonly List<Vector2Composite> composites = new List<Vector2Composite>();
        private bool actuated;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            if (!string.IsNullOrEmpty(binding)) bindings.Add(binding);
            InputSystem.actions.Add(this);
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;

        public void Enable() => enabled = true;
        public void Disable() { enabled = false; actuated = false; }
        public void Dispose() { Disable(); InputSystem.actions.Remove(this); }
        public InputAction AddBinding(string path) { bindings.Add(path); return this; }
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var c = new Vector2Composite(composite);
            composites.Add(c);
            return new CompositeSyntax(c);
        }

        private IEnumerable<InputControl> Controls => bindings.Select(InputSystem.FindControl).Where(c => c != null).Concat(composites);

        /// <summary>The value of the first actuated control; a control of another value type throws.</summary>
        public T ReadValue<T>() where T : struct
        {
            if (!enabled) return default;
            var control = Controls.FirstOrDefault(c => c.IsActuated());
            if (control == null) return default;
            if (control.Value is T t) return t;
            throw new InvalidOperationException($"Cannot read value of type '{typeof(T).Name}' from control '{control.name}' bound to action '{name}' (value type is '{control.Value.GetType().Name}')");
        }

        /// <summary>Host: the action is performed now, as when a bound control is actuated (when enabled).</summary>
        public void Perform() { if (enabled) performed?.Invoke(new CallbackContext()); }

        internal void ControlChanged(InputControl control)
        {
            if (!enabled || !Controls.Any(c => c == control || c is Vector2Composite v && v.Has(control))) return;
            bool now = Controls.Any(c => c.IsActuated());
            if (now && !actuated) performed?.Invoke(new CallbackContext());
            actuated = now;
        }
    }

    /// <summary>Names the parts of a composite binding: With("Up", "&lt;Keyboard&gt;/upArrow").</summary>
    public struct CompositeSyntax
    {
        private readonly Vector2Composite composite;
        internal CompositeSyntax(Vector2Composite composite) { this.composite = composite; }
        public CompositeSyntax With(string part, string path) { composite.parts[part] = path; return this; }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> actions = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }
        public string name { get; }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var a = new InputAction(name, type, binding);
            actions.Add(a);
            return a;
        }
        internal InputAction FindAction(string name) => actions.FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
        public void Enable() { foreach (var a in actions) a.Enable(); }
        public void Disable() { foreach (var a in actions) a.Disable(); }
    }

    /// <summary>The action maps of an input asset (the host builds one with AddActionMap).</summary>
    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();

        public InputActionMap AddActionMap(string name) { var m = new InputActionMap(name); maps.Add(m); return m; }
        public InputAction this[string actionName] =>
            maps.Select(m => m.FindAction(actionName)).FirstOrDefault(a => a != null) ?? throw new KeyNotFoundException($"Cannot find action '{actionName}'");
    }
}
