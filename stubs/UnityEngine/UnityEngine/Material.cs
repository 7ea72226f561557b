// Stand-in for the Unity engine (Material, Shader): not the project's own code. A material keeps
// the property values set on it; a shader names the properties it declares.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly List<string> ids = new List<string>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        internal readonly HashSet<string> properties = new HashSet<string>();

        public static int PropertyToID(string name)
        {
            if (!ids.Contains(name)) ids.Add(name);
            return ids.IndexOf(name);
        }
        internal static string NameOf(int id) => id >= 0 && id < ids.Count ? ids[id] : "";

        /// <summary>Host: makes a shader known to Shader.Find, with the properties it declares.</summary>
        public static Shader Register(string name, params string[] propertyNames)
        {
            var s = new Shader { name = name };
            foreach (var p in propertyNames) s.properties.Add(p);
            return shaders[name] = s;
        }
        public static Shader Find(string name) => shaders.TryGetValue(name, out var s) ? s : null;
    }

    public sealed class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => colors["_Color"] = value; }

        public bool HasProperty(int id) => shader != null && shader.properties.Contains(Shader.NameOf(id));
        public void SetFloat(int id, float value) => floats[Shader.NameOf(id)] = value;
        /// <summary>
        /// Unset floats read 0 here, whatever the shader declares; a Unity material starts from its
        /// shader's default values.
        /// </summary>
        public float GetFloat(int id) => floats.TryGetValue(Shader.NameOf(id), out var v) ? v : 0f;
        public void SetColor(int id, Color value) => colors[Shader.NameOf(id)] = value;
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        /// <summary>
        /// Unset colours read white for _Color and clear otherwise, not the shader's defaults as in
        /// Unity.
        /// </summary>
        private Color GetColor(string name) => colors.TryGetValue(name, out var v) ? v : name == "_Color" ? Color.white : Color.clear;
    }
}
