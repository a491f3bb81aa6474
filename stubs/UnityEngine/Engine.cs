// Stand-in for the Unity engine: the player loop (Engine, not a Unity type: the host and the tests drive it),
// Time, Debug, Application, Screen, Input, Resources and SceneManager.
//
// Engine API (all static):
//   Frame()                     one frame of 0.02 s: Start, FixedUpdate + physics step (only if timeScale > 0), Update,
//                               coroutines and Invokes, LateUpdate, pending Destroys.
//   Run(float seconds)          frames until that much unscaled time passed (at least one); stops when quit is set.
//   Reset()                     forgets every object (no messages), clock, scenes, resources, layers, seed, touches, quit.
//   RegisterScene(name, build)  SceneManager.LoadScene(name) destroys the roots not kept by DontDestroyOnLoad, then calls build.
//   RegisterResource(path, asset)  what Resources.Load(path) returns.
//   CreatePrefab(name)          a GameObject kept out of the loop. Rule: an object belongs to a prefab while its topmost
//                               ancestor was made by CreatePrefab, so children parented under it are dormant too; its
//                               components get no messages until Object.Instantiate makes a live clone.
//   quit, log, persistentDataPath, streamingAssetsPath, isDebugBuild (settings; Reset keeps the last four).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static bool quit;
        public static Action<string> log;
        public static string persistentDataPath = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
        public static string streamingAssetsPath = Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        public static bool isDebugBuild = Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1";

        internal const float FrameTime = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static string activeScene = "";

        internal class Invocation { public MonoBehaviour owner; public string method; public double due; }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }
        internal static Object LoadResource(string path) => resources.TryGetValue(path, out Object o) && o ? o : null;
        public static GameObject CreatePrefab(string name) => new GameObject(name) { prefabRoot = true };

        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects = new List<GameObject>(); behaviours = new List<MonoBehaviour>(); coroutines = new List<Coroutine>();
            invokes = new List<Invocation>(); pendingDestroys = new List<(Object, double)>();
            Physics2D.ResetState();
            Camera.all = new List<Camera>();
            scenes.Clear(); resources.Clear(); activeScene = "";
            Time.Reset();
            quit = false;
            Random.InitState(0);
            LayerMask.ResetLayers();
            AudioListener.volume = 1f;
            Input.touches = new Touch[0];
        }

        public static void Run(float seconds)
        {
            double end = Time.unscaledTimeD + seconds - 1e-6;
            do Frame(); while (!quit && Time.unscaledTimeD < end);
        }

        public static void Frame()
        {
            Time.BeginFrame();
            RunStarts();
            // FixedUpdate and the physics step run exactly once per frame here, and not at all
            // while timeScale is 0. Unity runs as many fixed steps as the scaled time that passed
            // calls for, which may be zero or several.
            if (Time.timeScale > 0f)
            {
                foreach (MonoBehaviour b in Snapshot()) if (Updatable(b)) Call(b, "FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }
            RunStarts();
            foreach (MonoBehaviour b in Snapshot()) if (Updatable(b)) Call(b, "Update");
            foreach (Coroutine co in coroutines.ToArray()) if (co.Ready) co.Step();
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.due > Time.timeD + 1e-6 || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.owner) CallMethod(inv.owner, inv.method, null);
            }
            foreach (MonoBehaviour b in Snapshot()) if (Updatable(b)) Call(b, "LateUpdate");
            coroutines.RemoveAll(c => c.done);
            foreach (var d in pendingDestroys.ToArray())
                if (d.due <= Time.timeD + 1e-6) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
            Time.frameCount++;
        }

        static MonoBehaviour[] Snapshot() => behaviours.ToArray();
        static bool Updatable(MonoBehaviour b) => b.started && b.onEnabled && !b.destroyed;
        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour b in Snapshot())
                    if (!b.started && b.onEnabled && !b.destroyed)
                    {
                        b.started = any = true;
                        object r = Call(b, "Start");
                        if (r is System.Collections.IEnumerator e) b.StartCoroutine(e);
                    }
            }
        }

        // == objects and messages ==
        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Collider2D col) Physics2D.colliders.Add(col);
            else if (c is Rigidbody2D rb) Physics2D.bodies.Add(rb);
            else if (c is Camera cam) Camera.all.Add(cam);
        }

        // brings Awake/OnEnable/OnDisable up to date for the object (and its children when deep)
        internal static void Refresh(GameObject go, bool deep = true)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (!b.awoken && go.IsLive) { b.awoken = true; Call(b, "Awake"); }
                bool want = b.awoken && b._enabled && go.IsLive && !b.destroyed;
                if (want && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
                else if (!want && b.onEnabled)
                {
                    b.onEnabled = false;
                    if (!go.IsLive) b.StopAllCoroutines();
                    Call(b, "OnDisable");
                }
            }
            if (deep) foreach (Transform ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!pendingDestroys.Exists(d => ReferenceEquals(d.obj, obj))) pendingDestroys.Add((obj, Time.timeD + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                go.Flatten(all);
                foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b && b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                go.transform._parent?.children.Remove(go.transform);
                go.transform._parent = null;
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) Forget(c);
                    objects.Remove(g);
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }
        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                behaviours.Remove(b);
                invokes.RemoveAll(i => i.owner == b);
            }
            else if (c is Collider2D col) Physics2D.colliders.Remove(col);
            else if (c is Rigidbody2D rb) Physics2D.bodies.Remove(rb);
            else if (c is Camera cam) Camera.all.Remove(cam);
        }
        static void Flatten(this GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform ch in go.transform.children) ch.gameObject.Flatten(into);
        }

        // message lookup by name through the class hierarchy, public or private, compiled and cached per type
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, Dictionary<string, Func<MonoBehaviour, object, object>>> invokers = new Dictionary<Type, Dictionary<string, Func<MonoBehaviour, object, object>>>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
            return methods[(type, name)] = m;
        }
        static Func<MonoBehaviour, object, object> Invoker(MonoBehaviour b, string name)
        {
            var table = b.messages;
            if (table == null && !invokers.TryGetValue(b.GetType(), out table)) invokers[b.GetType()] = table = new Dictionary<string, Func<MonoBehaviour, object, object>>();
            b.messages = table;
            if (table.TryGetValue(name, out var f)) return f;
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m != null)
            {
                var pb = Expression.Parameter(typeof(MonoBehaviour));
                var pa = Expression.Parameter(typeof(object));
                ParameterInfo[] ps = m.GetParameters();
                Expression call = Expression.Call(Expression.Convert(pb, m.DeclaringType), m, ps.Select(p => (Expression)Expression.Convert(pa, p.ParameterType)));
                Expression body = m.ReturnType == typeof(void) ? Expression.Block(call, Expression.Constant(null)) : Expression.Convert(call, typeof(object));
                f = Expression.Lambda<Func<MonoBehaviour, object, object>>(body, pb, pa).Compile();
            }
            return table[name] = f;
        }
        internal static object Call(MonoBehaviour b, string name, object arg = null)
        {
            var f = Invoker(b, name);
            if (f == null) return null;
            try { return f(b, arg); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }
        internal static object CallMethod(MonoBehaviour b, string name, object arg)
        {
            if (FindMethod(b.GetType(), name) == null) { Debug.LogError("Method " + name + " not found on " + b.GetType().Name); return null; }
            return Call(b, name, arg);
        }
        internal static void SendMessage(GameObject go, string name, object arg)
        {
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour b && !b.destroyed) Call(b, name, arg);
        }

        // == scenes ==
        internal static void LoadScene(string name)
        {
            // The old roots are destroyed and the new scene is built at once, inside this call,
            // unlike Unity, where LoadScene completes in the next frame.
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered"); return; }
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform._parent == null && !g.dontDestroyOnLoad && !g.prefabRoot) DestroyNow(g);
            pendingDestroys.RemoveAll(d => d.obj.destroyed);
            activeScene = name;
            build();
        }
    }

    public static class Time
    {
        internal static double timeD, unscaledTimeD;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Every frame adds a fixed 0.02 s of unscaled time, and deltaTime is fixedDeltaTime times
        /// timeScale: with timeScale 0.5 that is 0.01 s. In Unity both follow the real time the
        /// frame took.
        /// </summary>
        internal static void BeginFrame()
        {
            unscaledDeltaTime = Engine.FrameTime;
            unscaledTimeD += Engine.FrameTime;
            deltaTime = fixedDeltaTime * timeScale;
            timeD += deltaTime;
        }
        internal static void Reset()
        {
            timeD = unscaledTimeD = 0; deltaTime = unscaledDeltaTime = 0; fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => Engine.isDebugBuild;
        static void Write(string s) { if (Engine.log != null) Engine.log(s); else Console.Out.WriteLine(s); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        /// <summary>
        /// The context object is ignored here; in Unity it links the console message to that object
        /// in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Write("Exception: " + e);
        /// <summary>
        /// Draws nothing, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Application
    {
        public static string persistentDataPath => Engine.persistentDataPath;
        public static string streamingAssetsPath => Engine.streamingAssetsPath;
        /// <summary>
        /// Only sets Engine.quit, which makes Run stop after the current frame; Unity closes the
        /// player instead.
        /// </summary>
        public static void Quit() { Engine.quit = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080, unlike Unity, which reports the actual window or display size;
        /// Camera's screen conversions use these values.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
    }

    // touches: the ones the host or a test sets (a stand-in setter; Unity's is read-only), none after Reset
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadResource(path);
        public static T Load<T>(string path) where T : Object
        {
            Object o = Engine.LoadResource(path);
            if (o is T t) return t;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent<T>();
            return null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
