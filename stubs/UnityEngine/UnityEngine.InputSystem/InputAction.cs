// Stand-in for the Unity Input System package (InputAction, InputActionMap, InputActionAsset):
// not the project's own code. An action reads its bound device controls; the host can also set
// its value and perform it (Perform raises started and performed with a CallbackContext).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }
    public enum InputActionType { Value, Button, PassThrough }

    public class InputAction : IDisposable
    {
        public struct CallbackContext
        {
            internal InputAction actionField;
            internal InputActionPhase phaseField;
            internal object valueField;

            public InputAction action => actionField;
            public InputActionPhase phase => phaseField;
            public bool started => phaseField == InputActionPhase.Started;
            public bool performed => phaseField == InputActionPhase.Performed;
            public bool canceled => phaseField == InputActionPhase.Canceled;
            public T ReadValue<T>() where T : struct => valueField is T t ? t : default;
            public bool ReadValueAsButton() => valueField is float f ? f >= 0.5f : valueField is bool b && b;
        }

        private readonly List<string> bindings = new List<string>();
        private object hostValue;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name; this.type = type;
            if (!string.IsNullOrEmpty(binding)) bindings.Add(binding);
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public IReadOnlyList<string> bindingPaths => bindings;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() => enabled = true;
        public void Dispose() { enabled = false; started = performed = canceled = null; }
        public void Disable() => enabled = false;
        public InputAction AddBinding(string path) { bindings.Add(path); return this; }

        private object CurrentValue()
        {
            if (hostValue != null) return hostValue;
            var actuated = bindings.Select(InputSystem.FindControl).FirstOrDefault(c => c != null && c.IsActuated());
            return actuated?.ReadValueAsObject();
        }

        public T ReadValue<T>() where T : struct => enabled && CurrentValue() is T t ? t : default;
        public bool IsPressed() => enabled && CurrentValue() is object v && (v is float f ? f >= 0.5f : v is Vector2 p ? p.sqrMagnitude > 0.25f : v is bool b && b);
        public bool WasPressedThisFrame() => enabled && bindings.Select(InputSystem.FindControl).OfType<ButtonControl>().Any(b => b.wasPressedThisFrame);

        /// <summary>Host: sets the action's value (null: read the bound controls again).</summary>
        public void SetValue(object value) => hostValue = value;
        /// <summary>Host: the action is performed with value (started, then performed), when enabled.</summary>
        public void Perform(object value = null)
        {
            if (!enabled) return;
            var v = value ?? (object)1f;
            started?.Invoke(new CallbackContext { actionField = this, phaseField = InputActionPhase.Started, valueField = v });
            performed?.Invoke(new CallbackContext { actionField = this, phaseField = InputActionPhase.Performed, valueField = v });
        }
        /// <summary>Host: the action is released (canceled).</summary>
        public void Cancel()
        {
            if (!enabled) return;
            canceled?.Invoke(new CallbackContext { actionField = this, phaseField = InputActionPhase.Canceled, valueField = null });
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }
        public string name { get; }
        public IReadOnlyList<InputAction> actions => actionList;
        public bool enabled => actionList.Count > 0 && actionList.All(a => a.enabled);

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var a = new InputAction(name, type, binding) { actionMap = this };
            actionList.Add(a);
            return a;
        }
        public InputAction FindAction(string nameOrId) => actionList.FirstOrDefault(a => string.Equals(a.name, nameOrId, StringComparison.OrdinalIgnoreCase));
        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId) ?? throw new KeyNotFoundException($"Cannot find action '{actionNameOrId}' in '{name}'");
        public void Enable() { foreach (var a in actionList) a.Enable(); }
        public void Disable() { foreach (var a in actionList) a.Disable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => maps;
        public InputActionMap AddActionMap(string name) { var m = new InputActionMap(name); maps.Add(m); return m; }
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
            maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase))
            ?? (throwIfNotFound ? throw new ArgumentException($"Cannot find action map '{nameOrId}'") : (InputActionMap)null);
        public InputAction FindAction(string actionNameOrId)
        {
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0) return FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            return maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
        }
        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId) ?? throw new KeyNotFoundException($"Cannot find action '{actionNameOrId}'");
        public void Enable() { foreach (var m in maps) m.Enable(); }
        public void Disable() { foreach (var m in maps) m.Disable(); }
    }
}
