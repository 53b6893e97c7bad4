// Stand-in of the Unity engine's player loop: object registry, message dispatch (Awake, OnEnable, Start,
// Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy... found by name, private and inherited ones too),
// coroutines, deferred Destroy, Instantiate of template hierarchies, scene loading through registered
// builders, and the frame step that a host program (the start, the tests) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time per frame at time scale 1.</summary>
        public const float FrameTime = 0.02f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> comps = new List<Component>();
        /// <summary>Live colliders and rigidbodies, kept apart for the physics queries run many times a frame.</summary>
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static void Track(Component c)
        {
            if (c is Collider col) colliders.Add(col);
            else if (c is Rigidbody rb) bodies.Add(rb);
        }
        static readonly Dictionary<int, Object> byId = new Dictionary<int, Object>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static int building;
        static string pendingScene;
        static AsyncOperation pendingAsync;
        static int pendingFrames;
        /// <summary>Frames a background (async) scene load takes.</summary>
        public const int AsyncLoadFrames = 5;

        /// <summary>Where Debug.Log and the FMOD stand-in write: (level, text).</summary>
        public static Action<LogType, string> LogSink = (l, m) => Console.WriteLine(l == LogType.Log ? m : $"[{l}] {m}");
        /// <summary>Raised each frame after LateUpdate, before rendering (the host delivers animation events there).</summary>
        public static event Action EndOfFrame;
        public static bool QuitRequested { get; internal set; }
        public static string ActiveScene { get; private set; } = "";

        // ---------- registry ----------
        internal static void Register(GameObject go)
        {
            byId[go.id] = go;
            objects.Add(go);
            go.isPrefab = buildingPrefab;
        }
        static bool buildingPrefab;

        /// <summary>Builds a template hierarchy kept out of the scene (a prefab): no messages run on it.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            bool was = buildingPrefab; buildingPrefab = true; building++;
            try { var go = new GameObject(name); build(go); return go; }
            finally { building--; buildingPrefab = was; }
        }

        internal static Object ById(int id) => byId.TryGetValue(id, out var o) && Object.Alive(o) ? o : null;
        internal static void RegisterObject(Object o) => byId[o.id] = o;

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !g.isPrefab);
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed);

        internal static List<T> FindAll<T>(bool includeInactive)
        {
            var r = new List<T>();
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
                foreach (var g in SceneObjects()) if (includeInactive || g.activeInHierarchy) r.Add((T)(object)g);
            foreach (var c in comps)
                if (c is T t && !c.destroyed && !c.go.isPrefab && (includeInactive || c.go.activeInHierarchy))
                    r.Add(t);
            return r;
        }

        // ---------- messages ----------
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && !x.IsAbstract);
                if (m != null) break;
            }
            methodCache[(type, name)] = m;
            return m;
        }
        internal static bool HasMessage(Object o, string name) => FindMethod(o.GetType(), name) != null;

        /// <summary>Calls a message method by name; exceptions are logged, as the engine does, and swallowed.</summary>
        public static object Message(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            object[] a = ps.Length == 0 ? null : ps.Length == (args?.Length ?? 0) ? args : null;
            if (ps.Length > 0 && a == null) return null;
            try
            {
                object r = m.Invoke(target, a);
                if (r is IEnumerator e && target is MonoBehaviour mb && (name == "Start" || name.StartsWith("OnTrigger") || name.StartsWith("OnCollision")))
                    StartCoroutine(mb, e);
                return r;
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException ?? ex); return null; }
        }
        public static void LogException(Exception ex) => LogSink(LogType.Exception, $"{ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}");

        /// <summary>
        /// A game object with no component that has the method gets no call and no error here.
        /// Unity's SendMessage, with its default option, logs an error when no receiver exists.
        /// </summary>
        internal static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour && !c.destroyed) Message(c, method, arg == null ? new object[0] : new[] { arg });
        }

        static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is MonoBehaviour) Message(c, "Awake");
            if (c is Behaviour b && b.enabledFlag && !c.destroyed && c.go.activeInHierarchy) FireEnable(b, true);
        }
        static void FireEnable(Behaviour b, bool on)
        {
            if (b.enabledFired == on) return;
            b.enabledFired = on;
            if (b is MonoBehaviour) Message(b, on ? "OnEnable" : "OnDisable");
            else b.EngineEnabled(on);
        }

        internal static void ComponentAdded(Component c)
        {
            comps.Add(c);
            Track(c);
            byId[c.id] = c;
            if (building == 0 && !c.go.isPrefab && c.go.activeInHierarchy) Awaken(c);
        }

        /// <summary>Runs Awake and OnEnable on everything built since the scene began, in creation order.</summary>
        static void AwakenAll()
        {
            foreach (var c in comps.ToList())
                if (!c.go.isPrefab && c.go.activeInHierarchy) Awaken(c);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfFlag == value) return;
            var before = go.transform.SelfAndDescendants(true).Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();
            go.activeSelfFlag = value;
            Transition(before);
        }
        internal static void Reparented(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy == wasActive) return;
            var before = go.transform.SelfAndDescendants(true).Select(t => (t.gameObject, wasActive && t.gameObject.activeSelf)).ToList();
            Transition(before);
        }
        static void Transition(List<(GameObject go, bool was)> before)
        {
            if (building > 0) return;
            foreach (var (g, was) in before)
            {
                bool now = g.activeInHierarchy;
                if (now == was || g.isPrefab) continue;
                foreach (var c in g.components.ToList())
                {
                    if (c.destroyed) continue;
                    if (now)
                    {
                        if (!c.awoken) Awaken(c);
                        else if (c is Behaviour b && b.enabledFlag) FireEnable(b, true);
                    }
                    else
                    {
                        if (c is Behaviour b && c.awoken) FireEnable(b, false);
                        if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                    }
                }
            }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (building > 0 || b.go == null || b.go.isPrefab || !b.go.activeInHierarchy) return;
            if (!b.awoken) { Awaken(b); return; }
            FireEnable(b, b.enabledFlag);
        }
        internal static void ReplaceTransform(Transform old, Transform now)
        {
            int i = comps.IndexOf(old); if (i >= 0) comps[i] = now; byId[now.id] = now;
        }

        // ---------- destroy ----------
        internal static void Destroy(Object o, float delay)
        {
            if (!Object.Alive(o)) return;
            // In this stub, ScriptableObjects and prefab templates are destroyed at once, even
            // when a delay is given. Unity delays every Destroy until after the current frame's
            // update loop.
            if (o is ScriptableObject || (o is GameObject g0 && g0.isPrefab)) { DestroyNow(o); return; }
            destroyQueue.Add((o, Time.time + delay));
        }
        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject go)
            {
                var all = go.transform.SelfAndDescendants(true).Reverse().ToList();
                foreach (var t in all)
                    foreach (var c in t.gameObject.components.ToList())
                        if (c.awoken && c is Behaviour b && !c.destroyed) FireEnable(b, false);
                foreach (var t in all)
                {
                    foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                }
                go.transform.parentT?.children.Remove(go.transform);
                foreach (var t in all) objects.Remove(t.gameObject);
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.go); return; }
                if (c.awoken && c is Behaviour b) FireEnable(b, false);
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb) { StopAllCoroutines(mb); if (c.awoken) Message(c, "OnDestroy"); }
            else c.EngineDestroyed();
            c.destroyed = true;
            comps.Remove(c);
            if (c is Collider col) colliders.Remove(col);
            else if (c is Rigidbody rb) bodies.Remove(rb);
            byId.Remove(c.id);
        }

        // ---------- instantiate ----------
        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            building++;
            bool wasPrefab = buildingPrefab; buildingPrefab = false;
            GameObject root;
            try
            {
                root = CloneTree(src, map);
                foreach (var kv in map)
                    if (kv.Key is Component oc && !(oc is Transform)) CopyFields(oc, (Component)kv.Value, map);
                root.name = src.name + "(Clone)";
                root.transform.parentT = null;
                if (parent != null)
                {
                    root.transform.parentT = parent; parent.children.Add(root.transform);
                    if (worldStays && pos == null) { root.transform.position = src.transform.position; root.transform.rotation = src.transform.rotation; }
                }
                if (pos != null) root.transform.position = pos.Value;
                if (rot != null) root.transform.rotation = rot.Value;
            }
            finally { building--; buildingPrefab = wasPrefab; }
            if (building > 0) return original is GameObject ? root : map[original]; // a scene being built wakes everything at its end
            foreach (var t in root.transform.SelfAndDescendants(true))
                foreach (var c in t.gameObject.components.ToList())
                    if (t.gameObject.activeInHierarchy) Awaken(c);
            return original is GameObject ? root : map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            go.isPrefab = false;
            go.layer = src.layer; go.tag = src.tag; go.activeSelfFlag = src.activeSelfFlag;
            var st = src.transform; var dt = go.transform;
            map[src] = go; map[st] = dt;
            CopyFields(st, dt, map);
            dt.localPos = st.localPos; dt.localRot = st.localRot; dt.localScl = st.localScl;
            foreach (var c in src.components.Skip(1).ToList())
            {
                if (c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType());
                nc.go = go; go.components.Add(nc); nc.OnAdded(); comps.Add(nc); Track(nc); byId[nc.id] = nc;
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
            }
            foreach (var ch in st.children.ToList())
            {
                if (ch.destroyed) continue;
                var cg = CloneTree(ch.gameObject, map);
                cg.transform.parentT = dt; dt.children.Add(cg.transform);
            }
            return go;
        }

        static bool IsStub(Type t) => t.Assembly == typeof(Engine).Assembly;
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !IsStub(t)) continue;
                    if (IsStub(t) ? true : (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)) yield return f;
                }
        }
        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.IsGenericType && t.Namespace == "System.Collections.Generic");
        }
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case Array a:
                    {
                        var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                        return n;
                    }
                case IList l when v.GetType().IsGenericType:
                    {
                        var n = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in l) n.Add(CopyValue(e, map));
                        return n;
                    }
                case IDictionary d:
                    {
                        var n = (IDictionary)Activator.CreateInstance(v.GetType());
                        foreach (DictionaryEntry e in d) n[e.Key] = CopyValue(e.Value, map);
                        return n;
                    }
            }
            var t = v.GetType();
            if (t.IsValueType || typeof(Delegate).IsAssignableFrom(t)) return v;
            if ((t.Attributes & TypeAttributes.Serializable) != 0)
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) n = ctor.Invoke(null);
                CopyFields(v, n, map);
                if (v is Events.UnityEventBase ue) ((Events.UnityEventBase)n).CopyPersistent(ue, map);
                return n;
            }
            return v;
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.go.activeInHierarchy)
            {
                LogSink(LogType.Error, $"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopAllCoroutines(MonoBehaviour owner) { foreach (var c in coroutines) if (c.owner == owner) c.done = true; }

        static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= co.until;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }
        static void Advance(Coroutine co)
        {
            co.waiting = null;
            while (!co.done && co.stack.Count > 0)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { LogException(ex); co.done = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = y ?? co.nextFrame;
                if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
                co.resumeFrame = Time.frameCount + 1;
                return;
            }
            co.done = true;
        }
        static void StepCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !Object.Alive(co.owner)) { co.done = true; continue; }
                if (Time.frameCount < co.resumeFrame) continue;
                if (co.waiting == co.nextFrame || Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------- scenes ----------
        public static void RegisterScene(string name, Action builder) => sceneBuilders[name] = builder;
        internal static void RequestScene(string name, AsyncOperation op)
        {
            if (!sceneBuilders.ContainsKey(name)) { LogSink(LogType.Error, $"Scene '{name}' couldn't be loaded because it has not been added to the build settings"); return; }
            pendingScene = name; pendingAsync = op; pendingFrames = op != null ? AsyncLoadFrames : 0;
        }
        /// <summary>Loads a scene now: destroys what is not DontDestroyOnLoad, runs its builder, wakes the new objects.</summary>
        public static void LoadScene(string name)
        {
            if (!sceneBuilders.TryGetValue(name, out var builder)) throw new ArgumentException($"No scene named {name}");
            var old = SceneManager.GetActiveScene();
            foreach (var g in objects.Where(g => !g.destroyed && !g.isPrefab && !g.dontDestroy && g.transform.parent == null).ToList()) DestroyNow(g);
            destroyQueue.Clear();
            ActiveScene = name;
            building++;
            int first = comps.Count;
            try { builder(); }
            finally { building--; }
            foreach (var c in comps.Skip(first).ToList())
                if (!c.go.isPrefab && c.go.activeInHierarchy) Awaken(c);
            SceneManager.RaiseActiveSceneChanged(old, SceneManager.GetActiveScene());
        }

        // ---------- frame ----------
        /// <summary>Runs one frame: Start, physics and FixedUpdate, Update, coroutines, LateUpdate, rendering, destroys, scene loads.</summary>
        public static void Step()
        {
            Time.Advance();
            InputSystem.InputSystem.BeginFrame();
            foreach (var c in comps.ToList())
                if (c is MonoBehaviour mb && !mb.started && mb.awoken && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    Message(mb, "Start");
                }
            if (Time.deltaTime > 0)
            {
                // Here FixedUpdate and one physics step run exactly once in every frame whose
                // delta time is above zero. Unity instead runs them zero or more times per frame,
                // whenever the accumulated time passes the fixed timestep.
                ForEachBehaviour("FixedUpdate");
                Physics.Simulate(Time.deltaTime);
            }
            ForEachBehaviour("Update");
            AI.NavMeshAgent.StepAll();
            StepCoroutines();
            ForEachBehaviour("LateUpdate");
            global::FMODUnity.RuntimeManager.Step();
            EndOfFrame?.Invoke();
            Rendering.Volume.RenderAll();
            // Queued destroys finish here only after Volume.RenderAll has run for the frame. Unity
            // completes delayed Destroy calls before rendering.
            foreach (var (o, t) in destroyQueue.ToList())
                if (Time.time >= t) { destroyQueue.Remove((o, t)); DestroyNow(o); }
            if (pendingScene != null && pendingFrames-- <= 0)
            {
                string s = pendingScene; var op = pendingAsync; pendingScene = null; pendingAsync = null;
                LoadScene(s);
                if (op != null) op.isDone = true;
            }
        }
        static void ForEachBehaviour(string message)
        {
            foreach (var c in comps.ToList())
                if (c is MonoBehaviour mb && mb.started && !mb.destroyed && mb.isActiveAndEnabled && HasMessage(mb, message))
                    Message(mb, message);
        }

        /// <summary>Runs frames for the given game seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int n = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < n && !QuitRequested; i++) Step();
        }

        /// <summary>Clears every object, scene, resource and static engine state (tests start from nothing).</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToList()) if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
            foreach (var o in byId.Values) o.destroyed = true;
            objects.Clear(); comps.Clear(); colliders.Clear(); bodies.Clear(); byId.Clear(); destroyQueue.Clear(); coroutines.Clear();
            sceneBuilders.Clear(); pendingScene = null; pendingAsync = null; building = 0; buildingPrefab = false;
            QuitRequested = false; ActiveScene = "";
            Time.ResetClock(); Resources.Clear(); PlayerPrefs.DeleteAll(); Physics.Reset();
            InputSystem.InputSystem.ResetHost(); global::FMODUnity.RuntimeManager.Reset(); Rendering.Volume.ResetAll();
            SceneManager.ClearEvents();
            EventSystems.EventSystem.current = null;
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
        }

        internal static IEnumerable<Component> AllComponents() => comps.Where(c => !c.destroyed && !c.go.isPrefab);
        /// <summary>Every live component of that type in the scene, active or not, in creation order (host side).</summary>
        public static IEnumerable<T> AllComponentsOf<T>() => AllComponents().OfType<T>().ToList();
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal readonly object nextFrame = new object();
        internal float until;
        internal int resumeFrame;
        internal bool done;
    }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// This stub never reads allowSceneActivation, so setting it to false does not hold back
        /// the load. In Unity, an operation with this set to false stays unfinished at progress 0.9
        /// until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
