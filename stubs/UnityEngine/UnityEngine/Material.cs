// Stand-in for the Unity engine (Material, Shader): not the project's own code.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>The property names the shader declares (HasProperty answers from them).</summary>
        public readonly HashSet<string> properties = new HashSet<string>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        internal static string NameOf(int id) { foreach (var p in ids) if (p.Value == id) return p.Key; return null; }

        /// <summary>Host: makes a shader known to Shader.Find, with its properties.</summary>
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
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public bool HasProperty(string name) => shader != null ? shader.properties.Contains(name) || floats.ContainsKey(name) || colors.ContainsKey(name) : floats.ContainsKey(name) || colors.ContainsKey(name);
        public bool HasProperty(int id) => HasProperty(Shader.NameOf(id) ?? "");
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id) ?? "");
        public void SetColor(string name, Color value) => colors[name] = value;
        public void SetColor(int id, Color value) => SetColor(Shader.NameOf(id), value);
        public Color GetColor(string name) => colors.TryGetValue(name, out var v) ? v : (name == "_Color" ? Color.white : Color.clear);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id) ?? "");
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
    }
}
