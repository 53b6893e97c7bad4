// Stand-in of Unity's static services (Time, Debug, Application, PlayerPrefs, Resources, Cursor, Screen,
// LayerMask and the tag/layer table, SceneManager, the inspector attributes) for running the game's scripts on .NET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Every frame advances by the fixed Engine.FrameTime rather than by measured wall-clock
        /// time as in Unity, so unscaled time also moves in that fixed step.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
            unscaledTime += Engine.FrameTime;
        }
        internal static void ResetClock() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0; frameCount = 0; timeScale = 1; }
    }

    public static class Debug
    {
        public static void Log(object m) => Engine.LogSink(LogType.Log, m?.ToString() ?? "Null");
        /// <summary>
        /// The context object is dropped, and only the message is logged.
        /// </summary>
        public static void Log(object m, Object context) => Log(m);
        public static void LogWarning(object m) => Engine.LogSink(LogType.Warning, m?.ToString() ?? "Null");
        public static void LogWarning(object m, Object context) => LogWarning(m);
        public static void LogError(object m) => Engine.LogSink(LogType.Error, m?.ToString() ?? "Null");
        public static void LogError(object m, Object context) => LogError(m);
        public static void LogException(Exception e) => Engine.LogException(e);
        /// <summary>
        /// The draw calls are empty, so nothing is shown.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c, float t) { }
    }

    public static class Application
    {
        /// <summary>Under the user's home, or the folder named by UNITY_PERSISTENT_DATA_PATH (tests, CI).</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Program");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>The project's data folder: "Assets" under the persistent data folder.</summary>
        public static string dataPath { get { string p = Path.Combine(persistentDataPath, "Assets"); Directory.CreateDirectory(p); return p; } }
        /// <summary>
        /// This is always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Unity ends the player, but this only raises a flag for the host and logs the call.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary and nothing is written to disk, so they are lost
        /// when the process exits, unlike Unity, which keeps them between runs.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string k) => GetInt(k, 0);
        public static int GetInt(string k, int d) => values.TryGetValue(k, out var v) && v is int i ? i : d;
        public static void SetInt(string k, int v) => values[k] = v;
        public static float GetFloat(string k, float d = 0) => values.TryGetValue(k, out var v) && v is float f ? f : d;
        public static void SetFloat(string k, float v) => values[k] = v;
        public static void DeleteAll() => values.Clear();
    }

    /// <summary>The Resources folder: a registry that the host program fills with assets under their paths.</summary>
    public static class Resources
    {
        static readonly List<(string path, Object asset)> assets = new List<(string, Object)>();
        public static void Register(string path, Object asset) { assets.Add((path, asset)); Engine.RegisterObject(asset); }
        internal static void Clear() => assets.Clear();
        public static Object Load(string path) => assets.FirstOrDefault(a => a.path == path && Object.Alive(a.asset)).asset;
        public static Object Load(string path, Type type) => assets.FirstOrDefault(a => a.path == path && type.IsInstanceOfType(a.asset) && Object.Alive(a.asset)).asset;
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static T[] LoadAll<T>(string folder) where T : Object =>
            assets.Where(a => (a.path == folder || a.path.StartsWith(folder + "/")) && a.asset is T && Object.Alive(a.asset)).Select(a => (T)a.asset).ToArray();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var g in Engine.AllObjects())
            {
                if (g is T tg) r.Add(tg);
                foreach (var c in g.components) if (c is T tc && !c.destroyed) r.Add(tc);
            }
            foreach (var (_, a) in assets) if (a is T ta && Object.Alive(a) && !r.Contains(ta)) r.Add(ta);
            return r.ToArray();
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    /// <summary>The project's tags and layers (Tags and Layers settings).</summary>
    public static class Tags
    {
        static readonly string[] tags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController", "FoodItem" };
        internal static readonly string[] layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Cooking", "Interactible", "InventoryItem", "Walkable", "Particles"
        };
        internal static bool IsTag(string t) => tags.Contains(t);
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static int NameToLayer(string name) => Array.IndexOf(Tags.layers, name) is int i && i >= 0 && name != "" ? i : -1;
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    // ---------- inspector attributes ----------
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string h) { header = h; } }
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string t) { tooltip = t; } }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    public class MinAttribute : PropertyAttribute { public readonly float min; public MinAttribute(float m) { min = m; } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public readonly Type m_Type0; public RequireComponent(Type t) { m_Type0 = t; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string old) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
        /// <summary>Loads at the end of the frame, as the engine does.</summary>
        public static void LoadScene(string name) => Engine.RequestScene(name, null);
        public static AsyncOperation LoadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            Engine.RequestScene(name, op);
            return op;
        }
        internal static void RaiseActiveSceneChanged(Scene old, Scene now)
        {
            activeSceneChanged?.Invoke(old, now);
        }
        internal static void ClearEvents() { activeSceneChanged = null; }
    }
}
