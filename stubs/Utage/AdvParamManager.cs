// Stand-in for the visual-novel engine (Utage parameters and SendMessage commands): not the project's own code.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Utage
{
    /// <summary>Typed parameters that the host declares (Bool, Int, Float, String).</summary>
    public class AdvParamManager
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public IReadOnlyDictionary<string, object> Values => values;

        /// <summary>Declares a parameter as a scenario's parameter sheet does: Label, Type, Value.</summary>
        public void Declare(string label, string type, string value)
        {
            switch (type.Trim().ToLowerInvariant())
            {
                case "bool": case "boolean": values[label] = bool.Parse(value); break;
                case "int": values[label] = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "float": values[label] = float.Parse(value, CultureInfo.InvariantCulture); break;
                case "string": values[label] = value ?? ""; break;
                default: throw new ArgumentException($"Unknown parameter type '{type}' for {label}");
            }
        }

        public bool TryGetParameter(string key, out object value) => values.TryGetValue(key ?? "", out value);

        private T Get<T>(string key)
        {
            if (!values.TryGetValue(key ?? "", out var v)) throw new KeyNotFoundException($"Parameter '{key}' is not found");
            if (!(v is T t)) throw new InvalidCastException($"Parameter '{key}' is {v.GetType().Name}, not {typeof(T).Name}");
            return t;
        }

        public bool GetParameterBoolean(string key) => Get<bool>(key);
        public int GetParameterInt(string key) => Get<int>(key);
        public float GetParameterFloat(string key) => Get<float>(key);
        public string GetParameterString(string key) => Get<string>(key);

        private bool TrySet(string key, object value)
        {
            if (key == null || !values.TryGetValue(key, out var old) || old.GetType() != value?.GetType()) return false;
            values[key] = value;
            return true;
        }

        public bool TrySetParameter(string key, bool value) => TrySet(key, value);
        public bool TrySetParameter(string key, int value) => TrySet(key, value);
        public bool TrySetParameter(string key, string value) => TrySet(key, value);

        private void Set(string key, object value)
        {
            if (!TrySet(key, value)) throw new ArgumentException($"Parameter '{key}' can't be set to {value}");
        }

        public void SetParameterBoolean(string key, bool value) => Set(key, value);
        public void SetParameterInt(string key, int value) => Set(key, value);
        public void SetParameterString(string key, string value) => Set(key, value);
    }

    public enum AdvColumnName { Arg1, Arg2, Arg3, Arg4, Arg5, Arg6 }

    /// <summary>A SendMessage row: Name is the Arg1 cell; Arg2..Arg6 are the free cells.</summary>
    public class AdvCommandSendMessage
    {
        private readonly string[] cells = new string[6];

        /// <summary>Makes the command from the row's cells Arg1..Arg6.</summary>
        public AdvCommandSendMessage(params string[] args)
        {
            for (int i = 0; i < cells.Length; i++) cells[i] = i < args.Length ? args[i] ?? "" : "";
        }

        public string Name => cells[0];
        public string Arg2 => cells[1];
        public string Arg3 => cells[2];
        public string Arg4 => cells[3];
        public string Arg5 => cells[4];
        public string Arg6 => cells[5];
        public bool IsWait { get; set; }

        public T ParseCellOptional<T>(AdvColumnName column, T defaultValue)
        {
            int index = column - AdvColumnName.Arg1;
            var cell = index >= 0 && index < cells.Length ? cells[index] : "";
            if (string.IsNullOrEmpty(cell)) return defaultValue;
            return (T)Convert.ChangeType(cell, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
