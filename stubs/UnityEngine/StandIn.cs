// Stand-in for the Unity engine: the player loop, Time, Input, KeyCode and SceneManager. The class StandIn is not
// Unity's: the host steps frames, sets input and builds scenes through it; the scripts never call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        public static readonly List<string> Logs = new List<string>();
        /// <summary>Builds the scene of the given name (the host's scene files); false when there is none.</summary>
        public static Func<string, bool> SceneBuilder;
        public static bool Loading { get; private set; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static string pendingScene;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool mouseHeld, mouseDown, mouseUp;
        internal static Vector3 mouse;
        internal static int frame;

        public static void Reset()
        {
            foreach (var go in objects.ToList()) Kill(go, false);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            pendingScene = null; Loading = false;
            keys.Clear();
            mouseHeld = mouseDown = mouseUp = false; mouse = Vector3.zero;
            frame = 0;
            Time.time = Time.fixedTime = 0; Time.timeScale = 1; Time.deltaTime = 1f / 60; Time.fixedDeltaTime = 0.02f;
            PlayerPrefs.DeleteAll();
            Random.InitState(1);
            Logs.Clear();
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => g.inScene && !g.destroyed && !g.transform.root.gameObject.isAsset).ToList();
        }

        /// <summary>Live components of type T on active objects.</summary>
        public static IEnumerable<T> AllComponents<T>()
        {
            foreach (var go in objects.ToList())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToList())
                        if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.enabled)) yield return t;
        }

        /// <summary>Keeps a prefab out of the scene: no lifecycle, not found, not hit.</summary>
        public static GameObject MakeAsset(GameObject go)
        {
            go.isAsset = true;
            go.keepOnLoad = true;
            return go;
        }

        public static GameObject FindObject(string path, bool includeInactive)
        {
            return FindObjects(path).FirstOrDefault(go => includeInactive || go.activeInHierarchy);
        }

        /// <summary>Scene objects by name, or by a path of names, in creation order.</summary>
        public static IEnumerable<GameObject> FindObjects(string path)
        {
            var parts = path.Split('/');
            foreach (var go in SceneObjects())
            {
                if (go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.gameObject.name == parts[i];
                }
                if (match) yield return go;
            }
        }

        // ---- lifecycle ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        internal static void Call(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name, 0);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Report(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Brings every component under go to the state its object's activity asks for.</summary>
        internal static void Refresh(GameObject go)
        {
            if (Loading || go == null) return;
            foreach (var c in go.components.ToList()) RefreshComponent(c);
            foreach (var child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        static void RefreshComponent(Component c)
        {
            if (c.destroyed) return;
            bool live = c.gameObject.activeInHierarchy;
            if (live && !c.awoken) { c.awoken = true; Call(c, "Awake"); }
            bool enable = live && (!(c is Behaviour b) || b.enabled) && !c.destroyed;
            if (enable && !c.onEnabled) { c.onEnabled = true; Call(c, "OnEnable"); }
            else if (!enable && c.onEnabled)
            {
                c.onEnabled = false;
                Call(c, "OnDisable");
                if (!c.gameObject.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb);
            }
        }

        /// <summary>Loads a scene now: every root not kept on load goes, the builder makes the new one, then Awake and OnEnable run.</summary>
        public static void LoadScene(string name)
        {
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) Kill(go, true);
            objects.RemoveAll(g => g.destroyed);
            Loading = true;
            int first = objects.Count;
            bool found;
            try { found = SceneBuilder != null && SceneBuilder(name); }
            finally { Loading = false; }
            if (!found) Debug.LogError("Scene '" + name + "' couldn't be loaded");
            var created = objects.Skip(first).Where(g => g.activeInHierarchy).ToList();
            foreach (var go in created)
                foreach (var c in go.components.ToList())
                    if (!c.awoken && go.activeInHierarchy) { c.awoken = true; Call(c, "Awake"); }
            foreach (var go in created) Refresh(go);
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        // ---- frames ----
        /// <summary>Runs one frame of 1/60 s times Time.timeScale, at most 1/3 s as Unity's maximumDeltaTime.</summary>
        public static void Step()
        {
            frame++;
            float dt = Math.Min(Time.timeScale / 60f, 1f / 3);
            Time.time += dt;
            var live = AllComponents<Component>().ToList();
            foreach (var c in live) if (!c.started && !c.destroyed) { c.started = true; Call(c, "Start"); }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var c in AllComponents<Component>().ToList()) if (c.started) Call(c, "FixedUpdate");
                RunCoroutines(co => co.waitFor is WaitForFixedUpdate);
            }
            Time.deltaTime = dt;
            foreach (var c in AllComponents<Component>().ToList()) if (c.started) Call(c, "Update");
            // Yielding any other value, such as an int, never resumes here. Unity treats a plain
            // value such as 0 as a wait of one frame.
            RunCoroutines(co => co.yieldFrame < frame && (co.waitFor == null || co.waitFor is WaitForSeconds && Time.time >= co.resumeAt - 1e-6f
                || co.waitFor is Coroutine w && w.done));
            RunInvokes();
            foreach (var c in AllComponents<Component>().ToList()) if (c.started) Call(c, "LateUpdate");
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (var d in destroyQueue.Where(d => d.at <= Time.time + 1e-6f).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            objects.RemoveAll(g => g.destroyed);
            mouseDown = mouseUp = false;
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        internal static void ScheduleDestroy(Object obj, float at) { destroyQueue.Add((obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go) Kill(go, true);
            else if (obj is Component c && !c.destroyed)
            {
                if (c.onEnabled) { c.onEnabled = false; Call(c, "OnDisable"); }
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            else if (obj != null) obj.destroyed = true;
        }

        static void Kill(GameObject go, bool messages)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToList()) Kill(child.gameObject, messages);
            foreach (var c in go.components.ToList())
            {
                if (messages && c.onEnabled) Call(c, "OnDisable");
                if (messages && c.awoken) Call(c, "OnDestroy");
                c.onEnabled = false;
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            go.destroyed = true;
            go.transform.SetParentLocal(null);
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && ready(co)) Advance(co);
            coroutines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                if (co.done) return;
                bool more;
                try { more = co.stack.Peek().MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                var y = co.stack.Peek().Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.yieldFrame = frame;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)owner) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add((owner, method, Time.time + delay));
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (inv.at > Time.time + 1e-6f) continue;
                invokes.Remove(inv);
                if (inv.owner == null) continue;
                Call(inv.owner, inv.method);
            }
        }

        // ---- input, set by the host between frames ----
        public static void SetMouse(float x, float y) { mouse = new Vector3(x, y, 0); }

        public static void SetMouseButton(bool held)
        {
            if (held && !mouseHeld) mouseDown = true;
            if (!held && mouseHeld) mouseUp = true;
            mouseHeld = held;
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) keys.Add(key);
            else keys.Remove(key);
        }

        internal static bool Key(KeyCode k) { return keys.Contains(k); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return StandIn.mouse; } }
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false here. Unity reports the
        /// right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && StandIn.mouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && StandIn.mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && StandIn.mouseUp; }
        public static bool GetKey(KeyCode key) { return StandIn.Key(key); }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only three keys exist. Their numeric values differ from Unity's, where None is 0 but the
        /// shift keys are numbered in the 300s, so casting between int and KeyCode doesn't match
        /// Unity.
        /// </summary>
        None, LeftShift, RightShift
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            StandIn.RequestScene(sceneName);
        }
    }
}
