// The stand-in engine's core: live objects, the lifecycle calls, the frame loop, scenes and deferred work.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Coroutine> waiting = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
        static readonly List<(float at, Action action)> later = new List<(float, Action)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Queue<(string name, LoadSceneModeValue mode, AsyncOperation op)> sceneLoads = new Queue<(string, LoadSceneModeValue, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool buildingAsset;
        static int building;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        internal enum LoadSceneModeValue { Single, Additive }

        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested { get; internal set; }

        internal static IEnumerable<GameObject> Live() { return live.Where(g => !g.destroyed).ToList(); }
        internal static void Register(GameObject go) { live.Add(go); }

        /// <summary>Forgets every object, scene and setting: a fresh start of the program (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in live) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            live.Clear(); waiting.Clear(); toDestroy.Clear(); pendingAwake.Clear(); later.Clear(); invokes.Clear();
            scenes.Clear(); sceneLoads.Clear(); quitRequested = false; building = 0; buildingAsset = false;
            Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); Resources.Reset();
            lastFrame = clock.Elapsed.TotalSeconds;
        }

        /// <summary>Registers the code that builds a scene, as the scene's file would in Unity.</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        internal static AsyncOperation QueueScene(string name, LoadSceneModeValue mode)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            sceneLoads.Enqueue((name, mode, op));
            return op;
        }

        /// <summary>Builds objects with Awake held back until all of them have their fields set, as a scene load does.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0) FlushAwake();
        }

        /// <summary>Builds a template (a prefab): its objects are not live, get no Awake and are only cloned.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            bool was = buildingAsset;
            buildingAsset = true;
            try { return build(); }
            finally { buildingAsset = was; }
        }

        internal static void LoadScene(string name, LoadSceneModeValue mode)
        {
            if (mode == LoadSceneModeValue.Single)
                foreach (GameObject go in Live().Where(g => g.transform.parent == null && !g.keepOnLoad)) DestroyNow(go);
            Build(scenes[name]);
            SceneManagement.SceneManager.Loaded(name);
        }

        internal static void Added(Component c)
        {
            if (!(c is Behaviour b) || c.gameObject.isAsset) return;
            if (building > 0) pendingAwake.Add(b);
            else if (c.gameObject.activeInHierarchy) Wake(b);
        }

        static void FlushAwake()
        {
            while (pendingAwake.Count > 0)
            {
                Behaviour b = pendingAwake[0];
                pendingAwake.RemoveAt(0);
                if (!b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
            }
        }

        static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                CallLifecycle(b, "Awake");
            }
            if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                CallLifecycle(b, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset) return;
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (b.destroyed) continue;
                if (nowActive) { if (building > 0 && !b.awoken) { if (!pendingAwake.Contains(b)) pendingAwake.Add(b); } else Wake(b); }
                else
                {
                    if (b.onEnableCalled) { b.onEnableCalled = false; CallLifecycle(b, "OnDisable"); }
                    if (b is MonoBehaviour m) m.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (b.onEnableCalled) { b.onEnableCalled = false; CallLifecycle(b, "OnDisable"); }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void CallLifecycle(Behaviour b, string name)
        {
            if (!(b is MonoBehaviour mb)) { if (b is IEngineDriven d) d.Lifecycle(name); return; }
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) return;
            object r = Call(b, m, m.GetParameters().Length == 0 ? null : new object[] { null });
            // Any lifecycle method that returns an IEnumerator is started as a coroutine here,
            // Awake included, whereas Unity lets Start run as a coroutine but not Awake.
            if (r is System.Collections.IEnumerator routine && !b.destroyed && b.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
        }

        internal static void Waiting(Coroutine c) { if (!waiting.Contains(c)) waiting.Add(c); }

        internal static void DestroyAtEndOfFrame(Object obj) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); }
        internal static void Later(float seconds, Action action) { later.Add((Time.time + seconds, action)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                go.destroyed = true;
                live.Remove(go);
            }
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && !c.gameObject.isAsset)
            {
                if (b.onEnableCalled) { b.onEnableCalled = false; CallLifecycle(b, "OnDisable"); }
                if (b is MonoBehaviour m) { m.StopAllCoroutines(); CancelInvoke(m, null); }
                if (b.awoken) CallLifecycle(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- Invoke ----
        class Invocation { public MonoBehaviour target; public string method; public float at; public float repeat; }
        static readonly List<Invocation> invokes = new List<Invocation>();
        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => i.target == (object)target && i.method == method);
        }

        // ---- The frame ----
        static IEnumerable<Behaviour> Running()
        {
            return live.ToList().Where(g => !g.destroyed && g.activeInHierarchy)
                       .SelectMany(g => g.components.OfType<Behaviour>().ToList())
                       .Where(b => !b.destroyed && b.enabled && b.awoken);
        }

        static void Broadcast(string name, bool startFirst)
        {
            foreach (Behaviour b in Running().ToList())
            {
                if (b.destroyed || !b.isActiveAndEnabled) continue;
                if (startFirst && !b.started) { b.started = true; CallLifecycle(b, "Start"); }
                if (!b.destroyed && b.isActiveAndEnabled && b is MonoBehaviour && (startFirst || b.started)) CallLifecycle(b, name);
            }
        }

        /// <summary>Runs one frame: scene loads, input, Start, Update, coroutines, LateUpdate, animation, end of frame.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.Advance((float)(now - lastFrame));
            lastFrame = now;

            while (sceneLoads.Count > 0)
            {
                var load = sceneLoads.Dequeue();
                LoadScene(load.name, load.mode);
                load.op.isDone = true;
            }
            Input.BeginFrame();

            foreach (Behaviour b in Running().ToList())
                if (!b.started && !b.destroyed && b.isActiveAndEnabled) { b.started = true; CallLifecycle(b, "Start"); }
            // Physics advances once per frame by the whole deltaTime, and no FixedUpdate is sent,
            // whereas Unity steps physics on a fixed timestep, zero or more times per frame,
            // calling FixedUpdate each time.
            Rigidbody2D.Step(Time.deltaTime);
            Input.SendMouseMessages();
            Broadcast("Update", true);

            foreach (var l in later.Where(l => Time.time >= l.at).ToList()) { later.Remove(l); l.action(); }
            foreach (Invocation i in invokes.Where(i => Time.time >= i.at).ToList())
            {
                if (i.target.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat >= 0) i.at += Math.Max(i.repeat, 0.0001f); else invokes.Remove(i);
                if (i.target.isActiveAndEnabled || i.repeat < 0) CallLifecycle(i.target, i.method);
            }
            StepRoutines(false);
            Broadcast("LateUpdate", false);
            // OnGUI goes out once per frame here, whereas Unity calls it once for each GUI event,
            // so several times in a frame.
            GUI.Frame(() => Broadcast("OnGUI", false));
            foreach (IEngineDriven d in Running().OfType<IEngineDriven>().ToList()) d.Lifecycle("Tick");

            StepRoutines(true);
            foreach (Object o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>The app leaves for the background (true) or comes back (false), as on Android's home button.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (GameObject go in Live().Where(g => g.activeInHierarchy)) GameObject.Deliver(go, "OnApplicationPause", paused);
        }

        static void StepRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in waiting.ToList())
            {
                if (c.finished) { waiting.Remove(c); continue; }
                if (c.Ready(endOfFrame)) { waiting.Remove(c); c.Step(); }
            }
            waiting.RemoveAll(c => c.finished);
        }

        /// <summary>Runs frames paced at 60 a second for the given real time (or until the program quits).</summary>
        public static void Run(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (!quitRequested && clock.Elapsed.TotalSeconds < end) { Frame(); Pace(); }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !quitRequested; i++) { Frame(); Pace(); }
        }

        static void Pace()
        {
            double next = lastFrame + 1.0 / 60.0;
            double wait = next - clock.Elapsed.TotalSeconds;
            if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
        }

        internal static double RealTime { get { return clock.Elapsed.TotalSeconds; } }
    }

    /// <summary>Engine components that take part in the frame without being scripts (animation, audio).</summary>
    internal interface IEngineDriven { void Lifecycle(string name); }
}
