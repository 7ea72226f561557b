// Stand-in for the Unity engine: the host's part (frames, lifecycle messages, coroutines, scenes,
// assets). Not the project's own code. A test, the example or a driver plays Unity with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static bool initialized;

        /// <summary>Every message logged through Debug, in order.</summary>
        public static readonly List<(LogType type, string message)> Logs = new List<(LogType, string)>();

        /// <summary>Makes an asset loadable with Resources.Load(path).</summary>
        public static void RegisterAsset(string path, Object asset) => assets[path] = asset;
        internal static Object LoadAsset(string path, Type type) =>
            assets.TryGetValue(path, out var a) && (type == null || type.IsInstanceOfType(a)) ? a : null;

        /// <summary>Registers the builder that creates a scene's objects when it is loaded.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static IEnumerable<string> SceneNames => scenes.Keys;

        /// <summary>Loads a scene: the first load also runs the [RuntimeInitializeOnLoadMethod] methods.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered by the host");
                return;
            }
            // The old scene is torn down and the new one built within this call, before it
            // returns; Unity's SceneManager.LoadScene only completes the load in the next frame.
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.transform.root.gameObject.dontDestroy).ToList())
                DestroyNow(go);
            SceneManager.active = name;
            // Only the BeforeSceneLoad and AfterSceneLoad load types are run; Unity also runs
            // methods marked for earlier points such as SubsystemRegistration or
            // AfterAssembliesLoaded, which never run here.
            if (!initialized) RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            build();
            if (!initialized) { initialized = true; RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad); }
        }

        private static void RunInitializers(RuntimeInitializeLoadType when)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && attr.loadType == when) m.Invoke(null, null);
                    }
            }
        }

        /// <summary>Steps one frame of dt seconds (before timeScale).</summary>
        public static void Step(float dt = 1f / 60f)
        {
            // A step sends no FixedUpdate and runs no physics or rendering, which Unity does; here
            // only Start, Update, coroutines, LateUpdate, end-of-frame coroutines and due destroys
            // run, in that order.
            Time.Advance(dt);
            foreach (var mb in Behaviours().Where(b => !b.started).ToList())
                if (mb.isActiveAndEnabled && !mb.started) { mb.started = true; Call(mb, "Start", null, false); }
            foreach (var mb in Behaviours().ToList())
                if (mb.isActiveAndEnabled && mb.started) Call(mb, "Update", null, false);
            RunCoroutines(false);
            foreach (var mb in Behaviours().ToList())
                if (mb.isActiveAndEnabled && mb.started) Call(mb, "LateUpdate", null, false);
            RunCoroutines(true);
            foreach (var p in pendingDestroys.Where(p => p.at <= Time.time).ToList()) { pendingDestroys.Remove(p); DestroyNow(p.obj); }
            Input.EndFrame();
        }

        /// <summary>Steps frames of dt seconds until the given time has passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-6f; t += dt) Step(dt);
        }

        /// <summary>Destroys every object and forgets the frame state, scenes and assets.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); pendingDestroys.Clear(); assets.Clear(); scenes.Clear(); Logs.Clear();
            initialized = false;
            SceneManager.active = "";
            Time.ResetAll();
            Input.Reset();
            InputSystem.InputSystem.ResetDevices(); MouseEvents.Reset(); AudioListener.volume = 1f;
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> AllGameObjects() => objects.Where(g => !g.destroyed).ToList();
        private static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(c => !c.destroyed);

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null, false); }
            if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable", null, false);
        }

        internal static void Activated(List<GameObject> list)
        {
            foreach (var go in list)
                foreach (var c in go.components.ToArray())
                    if (go.activeInHierarchy) Awaken(c);
        }

        internal static void Deactivated(List<GameObject> list)
        {
            foreach (var go in list)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    coroutines.RemoveAll(r => r.owner == mb);
                    if (mb.awoken && mb.enabled) Call(mb, "OnDisable", null, false);
                }
        }

        internal static void DestroyLater(Object obj, float delay) => pendingDestroys.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    coroutines.RemoveAll(r => r.owner == mb);
                    if (mb.awoken && mb.enabled && mb.go != null && mb.go.activeInHierarchy) Call(mb, "OnDisable", null, false);
                    if (mb.awoken) Call(mb, "OnDestroy", null, false);
                }
                obj.destroyed = true;
                c.go?.components.Remove(c);
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(go.Subtree().Where(g => g.activeInHierarchy).ToList());
                obj.OnDestroyed();
                go.transform.destroyed = true;
                obj.destroyed = true;
                objects.Remove(go);
                return;
            }
            obj.destroyed = true;
        }

        internal static Component CloneComponent(Component original)
        {
            // MemberwiseClone copies every field as it is, including private fields Unity does not
            // serialize, and the copy shares reference-type values such as lists with the
            // original; Unity's Instantiate copies serialized data only, so unserialized fields
            // keep their constructor values and serialized lists are new.
            var copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.awoken = copy.started = false;
            // Listeners added at run time stay with the original: the copy gets its own events.
            for (var t = copy.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(copy) is Events.UnityEventBase e) f.SetValue(copy, Activator.CreateInstance(e.GetType(), true));
            return copy;
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methodCache[key] = found;
        }

        /// <summary>Calls a message method on target by name whatever its visibility; an exception is logged, as Unity does.</summary>
        internal static bool Call(object target, string name, object arg, bool allowArg)
        {
            var withArg = allowArg ? FindMethod(target.GetType(), name, 1) : null;
            var method = withArg ?? FindMethod(target.GetType(), name, 0);
            if (method == null) return false;
            try
            {
                var result = method.Invoke(target, withArg != null ? new[] { arg } : null);
                // Any message returning an IEnumerator, Update included, is started as a coroutine
                // here; Unity runs only some messages, such as Start, as coroutines and reports an
                // error for Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine(owner, routine);
            if (!owner.isActiveAndEnabled && !(owner.go != null && owner.go.activeInHierarchy))
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (var r in coroutines.Where(r => r.owner == owner && (co == null && routine == null || r == co || r.routine == routine)).ToList())
            {
                r.done = true;
                coroutines.Remove(r);
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && co.owner != null && co.Ready(endOfFrame)) Advance(co);
            coroutines.RemoveAll(c => c.done);
        }

        private static void Advance(Coroutine co)
        {
            while (true)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more || co.done)
                {
                    co.done = true;
                    // A routine waiting on this one goes on in the same frame, as in Unity.
                    foreach (var waiting in coroutines.Where(w => w.waitingOn == co && !w.done).ToList()) Advance(waiting);
                    return;
                }
                var y = co.routine.Current;
                co.frame = Time.frameCount;
                if (y is IEnumerator nested) y = StartCoroutine(co.owner, nested);
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                co.waitingOn = y;
                if (y is Coroutine inner && inner.done) continue;
                return;
            }
        }
    }
}
