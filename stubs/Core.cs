// Stand-in of Unity's core object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, Transform, RectTransform) for running the game's scripts on .NET. Lifecycle and messages
// are driven by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        static int nextId = 1;
        [NonSerialized] internal int id = nextId++;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objName = "";
        public string name { get => objName; set => objName = value ?? ""; }
        public int GetInstanceID() => id;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : (o == null && !Alive(this));
        public override int GetHashCode() => id;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, null, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, null, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, position, rotation, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, position, rotation, true);
        public static Object Instantiate(Object original) => Engine.Clone(original, null, null, null, false);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, position, rotation, true);

        public static void Destroy(Object o) => Engine.Destroy(o, 0);
        public static void Destroy(Object o, float t) => Engine.Destroy(o, t);
        public static void DestroyImmediate(Object o) => Engine.DestroyNow(o);
        /// <summary>
        /// The allowAssets argument is ignored in this stub and every object is destroyed at once,
        /// unlike Unity, which refuses to destroy assets unless allowAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object o, bool allowAssets) => Engine.DestroyNow(o);
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.dontDestroy = true;
        }

        /// <summary>
        /// The sort mode is ignored in this stub and the results come in Engine.FindAll order,
        /// unlike Unity, which sorts by instance ID when InstanceID is given.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object => Engine.FindAll<T>(false).ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode mode) where T : Object => Engine.FindAll<T>(inactive == FindObjectsInactive.Include).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll<T>(false).ToArray();
        public static T FindAnyObjectByType<T>() where T : Object => Engine.FindAll<T>(false).FirstOrDefault();
        public static T FindFirstObjectByType<T>() where T : Object => Engine.FindAll<T>(false).FirstOrDefault();
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfFlag = true;
        [NonSerialized] internal bool dontDestroy;
        [NonSerialized] internal bool isPrefab;
        [NonSerialized] string tagName = "Untagged";
        /// <summary>
        /// Any integer is stored as the layer in this stub, unlike Unity, which rejects values
        /// outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public string tag
        {
            get => tagName;
            set { if (!Tags.IsTag(value)) throw new UnityException($"Tag: {value} is not defined."); tagName = value; }
        }
        public bool CompareTag(string t) => tagName == t;
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && !isPrefab && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Every GameObject reports the active scene in this stub, unlike Unity, where this is the
        /// scene the object was loaded into or moved to.
        /// </summary>
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] comps) : this(name, false)
        {
            foreach (Type t in comps) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Transform t = rect ? new RectTransform() : new Transform();
            t.go = this;
            components.Add(t);
            Engine.Register(this);
        }

        public void SetActive(bool value) => Engine.SetActive(this, value);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (t == typeof(RectTransform))
            {
                if (transform is RectTransform) return transform;
                var old = transform; var rt = new RectTransform(); rt.go = this; rt.CopyFrom(old);
                components[0] = rt; Engine.ReplaceTransform(old, rt); return rt;
            }
            // Any type is created here, even a second Transform, and a type that is not a
            // Component fails with a cast exception, unlike Unity, which refuses a second
            // Transform and returns null for a type that is not a Component.
            var c = (Component)Activator.CreateInstance(t);
            c.go = this;
            components.Add(c);
            c.OnAdded();
            Engine.ComponentAdded(c);
            return c;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(transform.GetComponentsInChildren<T>(includeInactive)); }
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public void SendMessage(string method) => Engine.SendMessage(this, method, null);
        public void SendMessage(string method, object arg) => Engine.SendMessage(this, method, arg);

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            if (!Tags.IsTag(tag)) throw new UnityException($"Tag: {tag} is not defined.");
            return Engine.SceneObjects().FirstOrDefault(g => g.tagName == tag && g.activeInHierarchy);
        }
    }

    public class UnityException : Exception { public UnityException(string m) : base(m) { } }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, started;
        internal virtual void EngineDestroyed() { }
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public new string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        internal virtual void OnAdded() { }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type t) => go.GetComponent(t);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string method) => go.SendMessage(method);
        public void SendMessage(string method, object arg) => go.SendMessage(method, arg);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledFlag = true;
        [NonSerialized] internal bool enabledFired;
        internal virtual void EngineEnabled(bool on) { }
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t)
        {
            var so = (ScriptableObject)Activator.CreateInstance(t);
            so.name = "";
            Engine.RegisterObject(so);
            Engine.Message(so, "Awake");
            Engine.Message(so, "OnEnable");
            return so;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        internal void CopyFrom(Transform o)
        {
            localPos = o.localPos; localRot = o.localRot; localScl = o.localScl;
            parentT = o.parentT; children.AddRange(o.children);
            foreach (var c in children) c.parentT = this;
            if (parentT != null) { int i = parentT.children.IndexOf(o); if (i >= 0) parentT.children[i] = this; }
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = go.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.Reparented(go, wasActive);
        }
        static float Div(float a, float b) => Math.Abs(b) < 1e-9f ? a : a / b;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value.normalized; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        /// <summary>World position, rotation and scale in one pass up the hierarchy.</summary>
        internal void World(out Vector3 p, out Quaternion r, out Vector3 s)
        {
            // Scale is combined axis by axis with no skew in this stub, so under a rotated parent
            // with non-uniform scale, positions and lossyScale differ from Unity, which composes
            // full matrices.
            if (parentT == null) { p = localPos; r = localRot; s = localScl; return; }
            parentT.World(out var pp, out var pr, out var ps);
            p = pp + pr * Vector3.Scale(ps, localPos);
            r = pr * localRot;
            s = Vector3.Scale(ps, localScl);
        }
        public Vector3 position
        {
            get { World(out var p, out _, out _); return p; }
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get { World(out _, out var r, out _); return r; }
            set => localRot = parentT == null ? value.normalized : (Quaternion.Inverse(parentT.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale { get { World(out _, out _, out var sc); return sc; } }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

        public Vector3 TransformPoint(Vector3 p) { World(out var wp, out var wr, out var ws); return wp + wr * Vector3.Scale(ws, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            World(out var wp, out var wr, out var s);
            Vector3 l = Quaternion.Inverse(wr) * (p - wp);
            return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
        }
        /// <summary>
        /// The matrix here is rebuilt from position, rotation and lossyScale, so it loses the skew
        /// that Unity's localToWorldMatrix keeps under rotated, non-uniformly scaled parents.
        /// </summary>
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

        public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
        public void Rotate(Vector3 euler, Space space)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(float x, float y, float z, Space s) => Rotate(new Vector3(x, y, z), s);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space space)
        {
            if (space == Space.Self) localRotation = localRot * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void LookAt(Transform t) => LookAt(t.position);
        public void LookAt(Vector3 p) => LookAt(p, Vector3.up);
        public void LookAt(Vector3 p, Vector3 up) { if ((p - position).sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(p - position, up); }

        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (var part in path.Split('/'))
            {
                if (part == "..") { cur = cur.parentT; if (cur == null) return null; continue; }
                cur = cur.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (cur == null) return null;
            }
            return cur;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        internal IEnumerable<Transform> AncestorsAndSelf() { for (var t = this; t != null; t = t.parentT) yield return t; }
        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isPrefab) yield break;
            if (!includeInactive && go.isPrefab && !go.activeSelf) yield break;
            yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.SelfAndDescendants(includeInactive)) yield return d;
        }
        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var t in SelfAndDescendants(includeInactive))
            {
                var c = t.go.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }
        internal T[] GetComponentsInChildren<T>(bool includeInactive) =>
            SelfAndDescendants(includeInactive).SelectMany(t => t.go.GetComponents<T>()).ToArray();
        internal T GetComponentInParent<T>()
        {
            foreach (var t in AncestorsAndSelf())
            {
                var c = t.go.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// In this stub, anchoredPosition is just the local x and y, with no anchors, and rect
        /// comes from sizeDelta and pivot alone, unlike Unity, where both depend on the anchors and
        /// the parent's rect.
        /// </summary>
        public Vector2 anchoredPosition { get => localPos; set => localPos = new Vector3(value.x, value.y, localPos.z); }
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
        public enum Axis { Horizontal, Vertical }
    }
}
