// Stand-in of the Scriptable Render Pipeline core and HDRP (UnityEngine.Rendering, UnityEngine.Rendering.HighDefinition):
// volumes, profiles and parameters keep their values; each frame the camera calls every custom post effect of
// the active volumes (Setup once, Render while IsActive, Cleanup when the volume goes), recording the calls
// instead of drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Rendering.HighDefinition;

namespace UnityEngine.Experimental.Rendering
{
    /// <summary>
    /// Effects run only inside Volume.RenderAll. A component's Setup runs the first time it is
    /// found live. Its Cleanup runs on the first pass that no longer finds it active in an active,
    /// enabled volume that has a profile. An exception from one effect is logged and the pass goes
    /// on with the rest. Parameter values pass through the clamping of their parameter type, but
    /// volumes are never blended: each volume's own profile is used as it is.
    /// </summary>
    public enum GraphicsFormat { None = 0, R8G8B8A8_UNorm = 8, B10G11R11_UFloatPack32 = 74 }
}

namespace UnityEngine.Rendering
{
    public enum TextureDimension { Unknown = -1, None = 0, Tex2D = 2, Tex2DArray = 5 }

    public interface IPostProcessComponent { bool IsActive(); }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class VolumeComponentMenu : Attribute { public readonly string menu; public VolumeComponentMenu(string m) { menu = m; } }

    [Serializable]
    public abstract class VolumeParameter
    {
        public bool overrideState;
        internal abstract object Boxed { get; }
    }
    [Serializable]
    public class VolumeParameter<T> : VolumeParameter
    {
        [SerializeField] protected T m_Value;
        public virtual T value { get => m_Value; set => m_Value = value; }
        public VolumeParameter() { }
        public VolumeParameter(T v, bool overrideState = false) { m_Value = v; this.overrideState = overrideState; }
        internal override object Boxed => m_Value;
        public override string ToString() => $"{m_Value}";
    }
    [Serializable] public class FloatParameter : VolumeParameter<float> { public FloatParameter(float v, bool o = false) : base(v, o) { } }
    [Serializable] public class BoolParameter : VolumeParameter<bool> { public BoolParameter(bool v, bool o = false) : base(v, o) { } }
    [Serializable] public class ColorParameter : VolumeParameter<Color> { public ColorParameter(Color v, bool o = false) : base(v, o) { } }
    [Serializable] public class Vector2Parameter : VolumeParameter<Vector2> { public Vector2Parameter(Vector2 v, bool o = false) : base(v, o) { } }
    [Serializable] public class Texture2DParameter : VolumeParameter<Texture> { public Texture2DParameter(Texture v, bool o = false) : base(v, o) { } }
    [Serializable]
    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min, max;
        public ClampedFloatParameter(float v, float min, float max, bool o = false) : base(v, o) { this.min = min; this.max = max; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }
    [Serializable]
    public class ClampedIntParameter : VolumeParameter<int>
    {
        public int min, max;
        public ClampedIntParameter(int v, int min, int max, bool o = false) : base(v, o) { this.min = min; this.max = max; }
        public override int value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }
    [Serializable]
    public class MinFloatParameter : VolumeParameter<float>
    {
        public float min;
        public MinFloatParameter(float v, float min, bool o = false) : base(v, o) { this.min = min; }
        public override float value { get => m_Value; set => m_Value = Mathf.Max(value, min); }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
        public IEnumerable<(string name, VolumeParameter p)> Parameters =>
            GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => typeof(VolumeParameter).IsAssignableFrom(f.FieldType))
                .Select(f => (f.Name, (VolumeParameter)f.GetValue(this))).Where(x => x.Item2 != null);
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
        public bool Has<T>() where T : VolumeComponent => components.OfType<T>().Any();
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (Has<T>()) throw new InvalidOperationException("Component already exists in the volume");
            var c = CreateInstance<T>();
            c.name = typeof(T).Name;
            if (overrides) foreach (var (_, p) in c.Parameters) p.overrideState = true;
            components.Add(c);
            return c;
        }
    }

    public class Volume : MonoBehaviour
    {
        public float weight = 1, priority;
        public VolumeProfile sharedProfile;
        /// <summary>
        /// Returns the shared profile itself, unlike HDRP, where reading profile makes this volume
        /// its own copy of the shared one; so changes made here reach every volume that shares it.
        /// </summary>
        public VolumeProfile profile { get => sharedProfile; set => sharedProfile = value; }

        static readonly HashSet<CustomPostProcessVolumeComponent> setUp = new HashSet<CustomPostProcessVolumeComponent>();
        /// <summary>What the camera rendered last frame: effect name and its parameters (host side).</summary>
        public static List<(string effect, string parameters)> Rendered { get; } = new List<(string, string)>();

        /// <summary>The camera's pass over the custom post effects of active volumes.</summary>
        internal static void RenderAll()
        {
            Rendered.Clear();
            var cam = Camera.main;
            var live = new HashSet<CustomPostProcessVolumeComponent>();
            foreach (var v in Engine.AllComponents().OfType<Volume>().Where(v => v.isActiveAndEnabled && v.sharedProfile != null).ToList())
                foreach (var c in v.sharedProfile.components.OfType<CustomPostProcessVolumeComponent>().Where(c => c.active).ToList())
                {
                    live.Add(c);
                    if (cam == null) continue;
                    try
                    {
                        if (setUp.Add(c)) c.Setup();
                        if (c is IPostProcessComponent p && p.IsActive() && v.weight > 0)
                        {
                            var cmd = new CommandBuffer { name = c.GetType().Name };
                            c.Render(cmd, new HDCamera { camera = cam }, new RTHandle { name = "CameraColor" }, new RTHandle { name = "CameraTarget" });
                            Rendered.Add((c.GetType().Name, string.Join(", ", c.Parameters.Select(x => $"{x.name} {x.p.Boxed}"))));
                        }
                    }
                    catch (Exception ex) { Engine.LogException(ex); }
                }
            foreach (var c in setUp.Where(c => !live.Contains(c)).ToList())
            {
                setUp.Remove(c);
                try { c.Cleanup(); } catch (Exception ex) { Engine.LogException(ex); }
            }
        }
        internal static void ResetAll() { setUp.Clear(); Rendered.Clear(); }
    }

    public class CommandBuffer { public string name = ""; }

    public class RTHandle
    {
        public string name = "";
        public Texture rt => texture;
        internal Texture texture = new Texture();
        /// <summary>
        /// Does nothing, unlike HDRP, where Release frees the handle's render texture.
        /// </summary>
        public void Release() { }
        public static implicit operator Texture(RTHandle h) => h?.texture;
    }

    public static class RTHandles
    {
        /// <summary>
        /// Every argument but the name is ignored and no render texture is made; the handle holds a
        /// plain Texture.
        /// </summary>
        public static RTHandle Alloc(Vector2 scaleFactor, int slices = 1, TextureDimension dimension = TextureDimension.Tex2D,
            Experimental.Rendering.GraphicsFormat colorFormat = Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm, bool useDynamicScale = false, string name = "") =>
            new RTHandle { name = name };
    }

    public static class TextureXR
    {
        public static int slices => 1;
        public static TextureDimension dimension => TextureDimension.Tex2DArray;
    }

    public static class CoreUtils
    {
        public static void Destroy(Object o) { if (o != null) Object.Destroy(o); }
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public enum CustomPostProcessInjectionPoint { AfterOpaqueAndSky, BeforeTAA, BeforePostProcess, AfterPostProcessBlurs, AfterPostProcess }

    public abstract class CustomPostProcessVolumeComponent : VolumeComponent
    {
        public virtual CustomPostProcessInjectionPoint injectionPoint => CustomPostProcessInjectionPoint.AfterPostProcess;
        public virtual void Setup() { }
        public abstract void Render(CommandBuffer cmd, HDCamera camera, RTHandle source, RTHandle destination);
        public virtual void Cleanup() { }
    }

    public class HDCamera { public Camera camera; }

    public static class HDUtils
    {
        /// <summary>Nothing is drawn here (no renderer).</summary>
        public static void DrawFullScreen(CommandBuffer cmd, Material material, RTHandle destination) { }
    }

    public class Fog : VolumeComponent
    {
        public BoolParameter enabled = new BoolParameter(false);
        public MinFloatParameter meanFreePath = new MinFloatParameter(400, 1);
    }

    public class HDAdditionalCameraData : MonoBehaviour
    {
        public enum ClearColorMode { Sky, Color, None }
        public ClearColorMode clearColorMode = ClearColorMode.Sky;
        public Color backgroundColorHDR = new Color(0.025f, 0.07f, 0.19f, 0);
    }
}
