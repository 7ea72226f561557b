// Stand-in for the Unity engine (GameObject): not the project's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum FindObjectsInactive { Include = 1 }
    public enum FindObjectsSortMode { None }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroy;
        internal string sceneName;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            sceneName = SceneManager.GetActiveScene().name;
            components.Add(new Transform { gameObject = this });
            Host.Register(this);
            foreach (var t in componentTypes) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(dontDestroy || (transform.root.gameObject.dontDestroy) ? "DontDestroyOnLoad" : sceneName);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed) return;
            var before = Subtree().Where(g => g.activeInHierarchy).ToList();
            activeSelfField = value;
            if (value) Host.Activated(Subtree().Where(g => g.activeInHierarchy && !before.Contains(g)).ToList());
            else Host.Deactivated(before);
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.Subtree()) yield return g;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                var t = (Transform)Activator.CreateInstance(type, true);
                t.gameObject = this;
                transform.MoveTo(t);
                components[0] = t;
                return t;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            // Unity's serializer gives a new component its serialized events, empty.
            for (var t = type; t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                        f.SetValue(c, Activator.CreateInstance(f.FieldType, true));
            components.Add(c);
            // Only m_Type0 and m_Type1 are read here, whereas Unity's RequireComponent can name up
            // to three required types.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (activeInHierarchy) Host.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split('/');
                foreach (var root in Host.AllGameObjects().Where(g => g.transform.parent == null && g.name == parts[0]))
                {
                    var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Host.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                received |= Host.Call(mb, methodName, value, true);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        internal GameObject CloneInto(Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyTree(parent, map);
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            foreach (var g in copy.Subtree().Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToArray()) Host.Awaken(c);
            return copy;
        }

        private GameObject CopyTree(Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(map.Count == 0 ? name + "(Clone)" : name, transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { activeSelfField = activeSelfField, tag = tag };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyLocal(transform);
            if (parent != null) copy.transform.SetParent(parent, false);
            for (int i = 1; i < components.Count; i++)
            {
                var c = Host.CloneComponent(components[i]);
                c.gameObject = copy;
                copy.components.Add(c);
                map[components[i]] = c;
            }
            foreach (var child in transform.children.ToArray()) child.gameObject.CopyTree(copy.transform, map);
            return copy;
        }

        /// <summary>
        /// Only a field whose whole value is one of the cloned objects is redirected to its copy;
        /// references inside arrays, lists or other objects keep pointing at the original tree,
        /// whereas Unity's Instantiate also remaps references in serialized collections. Unlike
        /// Unity, private fields that are not serialized are remapped too.
        /// </summary>
        private static void Remap(Component c, Dictionary<object, object> map)
        {
            for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v != null && map.TryGetValue(v, out var nv)) f.SetValue(c, nv);
                }
        }

        internal override void OnDestroyed()
        {
            foreach (var child in transform.children.ToArray()) Host.DestroyNow(child.gameObject);
            foreach (var c in components.Skip(1).ToArray()) Host.DestroyNow(c);
            transform.SetParent(null);
        }
    }
}
