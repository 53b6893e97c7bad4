// Stand-in of Unity's rendering-side components and assets (Camera with its projection, Light, Renderer,
// MeshFilter, Mesh, Material, Shader, Texture2D with PNG through BigGustave, Sprite, ParticleSystem, Animator,
// Terrain, Canvas, CanvasGroup, ScreenCapture, Gizmos). Nothing is drawn: they keep the values set on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public enum LightShadows { None, Hard, Soft }
    public enum LightType { Spot, Directional, Point }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
        public bool orthographic;
        public float aspect => (float)Screen.width / Screen.height;
        public static Camera main =>
            Engine.AllComponents().OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera"));
        /// <summary>
        /// Unlike Unity, where current is set only while a camera is rendering and is otherwise
        /// null, this stub always gives Camera.main.
        /// </summary>
        public static Camera current => main;

        /// <summary>Screen point (pixels, y up) to a world ray.</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            if (orthographic)
            {
                Vector3 o = transform.position + transform.right * (nx * orthographicSize * aspect) + transform.up * (ny * orthographicSize);
                return new Ray(o, transform.forward);
            }
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            Vector3 dir = transform.forward + transform.right * (nx * t * aspect) + transform.up * (ny * t);
            // The ray starts at the camera's own position, whereas Unity starts a perspective ray
            // on the near clip plane.
            return new Ray(transform.position, dir);
        }
        public Ray ViewportPointToRay(Vector3 p) => ScreenPointToRay(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        /// <summary>World point to screen pixels (x, y) and the distance along the view (z; negative behind).</summary>
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            if (orthographic)
                return new Vector3((l.x / (orthographicSize * aspect) + 1) / 2 * Screen.width, (l.y / orthographicSize + 1) / 2 * Screen.height, l.z);
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            if (Math.Abs(l.z) < 1e-6f) l.z = 1e-6f;
            float nx = l.x / (l.z * t * aspect), ny = l.y / (l.z * t);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, l.z);
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] float m_Intensity = 1;
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float range = 10;
        public Color color = Color.white;
        public LightShadows shadows;
        public LightType type = LightType.Point;
    }

    public class Renderer : Component
    {
        [NonSerialized] bool on = true;
        public bool enabled { get => on; set => on = value; }
        public Material[] sharedMaterials = new Material[0];
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        /// <summary>
        /// Unity's isVisible means some camera draws the renderer; this stub only checks the
        /// enabled flag and whether the object is active in the hierarchy.
        /// </summary>
        public bool isVisible => on && gameObject.activeInHierarchy;
        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        [NonSerialized] bool instanced;
        /// <summary>The renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
        public Material[] materials
        {
            // Only the first material is copied here, while Unity's materials copies every shared
            // material.
            get { if (sharedMaterials.Length > 0) _ = material; return sharedMaterials; }
            set => sharedMaterials = value;
        }
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                // Rotation is ignored here: the box is only moved and scaled by the lossy scale,
                // while Unity's bounds enclose the rotated mesh.
                Bounds b = mf?.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                Vector3 s = Collider.Abs(transform.lossyScale);
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, s));
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Unity gives each filter its own copy of the shared mesh on first access. This stub
        /// returns the shared mesh itself, so edits reach every user of it.
        /// </summary>
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];
        public Rendering.IndexFormat indexFormat;
        public Vector3[] normals = new Vector3[0];
        public Color32[] colors32 = new Color32[0];
        public Bounds bounds;
        public Mesh() { Engine.RegisterObject(this); }
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])value.Clone(); }
        public int vertexCount => verts.Length;
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        /// <summary>
        /// The submesh argument is ignored, and one triangle list holds everything.
        /// </summary>
        public void SetTriangles(List<int> t, int submesh) => tris = t.ToArray();
        public void SetTriangles(int[] t, int submesh) => tris = (int[])t.Clone();
        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 f = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
                n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
            }
            normals = n.Select(x => x.normalized).ToArray();
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
        /// <summary>A placeholder shader under the asked name (no shader code runs here).</summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalFloat(string n, float v) => globals[n] = v;
        public static float GetGlobalFloat(string n) => globals.TryGetValue(n, out var v) ? v : 0;
    }

    /// <summary>A material that keeps every property set on it.</summary>
    public class Material : Object
    {
        public Shader shader;
        internal readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader s) { shader = s; name = s?.name ?? ""; Engine.RegisterObject(this); }
        public Material(Material m) { shader = m.shader; name = m.name; foreach (var kv in m.props) props[kv.Key] = kv.Value; Engine.RegisterObject(this); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetFloat(string n, float v) => props[n] = v;
        public void SetInt(string n, int v) => props[n] = v;
        public void SetColor(string n, Color v) => props[n] = v;
        public void SetVector(string n, Vector4 v) => props[n] = v;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) ? Convert.ToSingle(v) : 0;
        public int GetInt(string n) => props.TryGetValue(n, out var v) ? Convert.ToInt32(v) : 0;
        public Color GetColor(string n) => props.TryGetValue(n, out var v) && v is Color c ? c : Color.white;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int w, int h) : this(w, h, TextureFormat.RGBA32, false) { }
        /// <summary>
        /// The format and mipChain arguments are ignored, and every texture keeps full Color
        /// pixels.
        /// </summary>
        public Texture2D(int w, int h, TextureFormat f, bool mipChain) { width = w; height = h; pixels = new Color[w * h]; Engine.RegisterObject(this); }
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y); float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        internal bool Load(byte[] data)
        {
            try
            {
                // Only PNG is decoded here, while Unity's LoadImage also accepts JPG. Any decoding
                // exception gives false.
                var png = Png.Open(new MemoryStream(data));
                width = png.Width; height = png.Height; pixels = new Color[width * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        var p = png.GetPixel(x, height - 1 - y);
                        pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                    }
                return true;
            }
            catch (Exception) { return false; }
        }
        internal byte[] Encode()
        {
            var b = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    b.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
                }
            var ms = new MemoryStream(); b.Save(ms); return ms.ToArray();
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.Load(data);
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.Encode();
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank PNG of the screen's size (there is no renderer to read back).</summary>
        public static void CaptureScreenshot(string path)
        {
            var t = new Texture2D(Screen.width, Screen.height);
            File.WriteAllBytes(path, t.Encode());
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) { var s = new Sprite { texture = t, rect = r, name = t?.name ?? "" }; Engine.RegisterObject(s); return s; }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() { playing = true; }
        /// <summary>
        /// withChildren is ignored, so child particle systems are neither started nor stopped,
        /// unlike in Unity.
        /// </summary>
        public void Play(bool withChildren) => Play();
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) => Stop();
        public void Clear() { }
        internal override void OnAdded() { }
    }

    /// <summary>An animator that keeps its parameters; no clips play.</summary>
    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1;
        /// <summary>Raised with (parameter, value) on every set; the host uses it to deliver animation events.</summary>
        public static event Action<Animator, string, object> ParameterSet;
        void Set(string n, object v) { parameters[n] = v; ParameterSet?.Invoke(this, n, v); }
        public void SetFloat(string n, float v) => Set(n, v);
        /// <summary>
        /// Damping is ignored, so the value is set at once. Unity moves it toward the target over
        /// time.
        /// </summary>
        public void SetFloat(string n, float v, float damp, float dt) => Set(n, v);
        public void SetBool(string n, bool v) => Set(n, v);
        public void SetInteger(string n, int v) => Set(n, v);
        /// <summary>
        /// The trigger stays true until it is set again, while Unity clears a trigger once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string n) => Set(n, true);
        public float GetFloat(string n) => parameters.TryGetValue(n, out var v) && v is float f ? f : 0;
        public void Play(string state) { }
    }

    public class Canvas : Behaviour { }
    public class CanvasGroup : Component { public float alpha = 1; }

    public class TerrainData : Object
    {
        public int heightmapResolution = 33;
        float[,] heights = new float[33, 33];
        public Vector3 size = new Vector3(100, 50, 100);
        public int alphamapWidth = 16, alphamapHeight = 16;
        float[,,] alphamaps = new float[16, 16, 1];
        public int alphamapLayers => alphamaps.GetLength(2);
        public TerrainData() { Engine.RegisterObject(this); }
        /// <summary>
        /// The x and y offsets are ignored, so the given array replaces the whole height map. Unity
        /// writes it in at that offset.
        /// </summary>
        public void SetHeights(int x, int y, float[,] h) { heights = (float[,])h.Clone(); heightmapResolution = h.GetLength(0); }
        /// <summary>
        /// The region arguments are ignored, and the whole alpha map is copied back.
        /// </summary>
        public float[,,] GetAlphamaps(int x, int y, int w, int h) => (float[,,])alphamaps.Clone();
        public void SetAlphamaps(int x, int y, float[,,] a) { alphamaps = (float[,,])a.Clone(); alphamapHeight = a.GetLength(0); alphamapWidth = a.GetLength(1); }
        /// <summary>Normalized height (0..1) at normalized coordinates, bilinear over the height map.</summary>
        internal float HeightAt(float u, float v)
        {
            int n = heights.GetLength(0) - 1;
            float x = Mathf.Clamp01(u) * n, y = Mathf.Clamp01(v) * n;
            int x0 = Math.Min((int)x, n - 1), y0 = Math.Min((int)y, n - 1); float fx = x - x0, fy = y - y0;
            float a = Mathf.LerpUnclamped(heights[y0, x0], heights[y0, x0 + 1], fx), b = Mathf.LerpUnclamped(heights[y0 + 1, x0], heights[y0 + 1, x0 + 1], fx);
            return Mathf.LerpUnclamped(a, b, fy);
        }
        public Vector3 GetInterpolatedNormal(float u, float v)
        {
            float e = 1f / (heights.GetLength(0) - 1);
            float dx = (HeightAt(u + e, v) - HeightAt(u - e, v)) * size.y / (2 * e * size.x);
            float dz = (HeightAt(u, v + e) - HeightAt(u, v - e)) * size.y / (2 * e * size.z);
            return new Vector3(-dx, 1, -dz).normalized;
        }
        public float GetSteepness(float u, float v) => Vector3.Angle(Vector3.up, GetInterpolatedNormal(u, v));
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        /// <summary>Terrain height (relative to the terrain's position) at a world point.</summary>
        public float SampleHeight(Vector3 world)
        {
            Vector3 l = world - transform.position;
            return terrainData.HeightAt(l.x / terrainData.size.x, l.z / terrainData.size.z) * terrainData.size.y;
        }
        internal Bounds WorldBounds()
        {
            var b = new Bounds(); b.SetMinMax(transform.position + new Vector3(0, -1, 0), transform.position + terrainData.size);
            return b;
        }
        internal Vector3 NormalAt(Vector3 world)
        {
            Vector3 l = world - transform.position;
            return terrainData.GetInterpolatedNormal(l.x / terrainData.size.x, l.z / terrainData.size.z);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawSphere(Vector3 c, float r) { }
        public static void DrawCube(Vector3 c, Vector3 s) { }
        public static void DrawWireCube(Vector3 c, Vector3 s) { }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum IndexFormat { UInt16, UInt32 }
}
