// Stand-in of TextMeshPro (TMPro): texts keep their text, colour and size, and textInfo holds one character
// entry per character and 4 vertices per visible character in meshInfo, so per-character animation runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags] public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, Center = 514, Left = 513, Right = 516 }

    public struct TMP_CharacterInfo
    {
        public char character;
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
        public Color32[] colors32;
        public int vertexCount;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public float fontSize = 36;
        public TextAlignmentOptions alignment;
        [NonSerialized] TMP_TextInfo info;
        [NonSerialized] string meshText;
        [NonSerialized] float shownAlpha = -1;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float alpha { get => color.a; set => color = new Color(color.r, color.g, color.b, value); }
        public void SetText(string t) => text = t;
        public TMP_TextInfo textInfo { get { if (info == null || meshText != m_text) ForceMeshUpdate(); return info; } }

        /// <summary>Rebuilds the character entries and the quads from the text; colours go back to the text colour.</summary>
        public void ForceMeshUpdate()
        {
            meshText = m_text;
            info ??= new TMP_TextInfo();
            var chars = new List<TMP_CharacterInfo>();
            var verts = new List<Vector3>();
            // Each character advances a fixed half of fontSize, and each visible one gets a quad
            // from y 0 to fontSize, unlike TextMeshPro, which places glyphs from the font's
            // metrics.
            float x = 0, w = fontSize * 0.5f;
            foreach (char c in m_text)
            {
                bool visible = !char.IsWhiteSpace(c);
                chars.Add(new TMP_CharacterInfo { character = c, isVisible = visible, materialReferenceIndex = 0, vertexIndex = visible ? verts.Count : 0 });
                if (visible)
                {
                    verts.Add(new Vector3(x, 0, 0)); verts.Add(new Vector3(x, fontSize, 0));
                    verts.Add(new Vector3(x + w, fontSize, 0)); verts.Add(new Vector3(x + w, 0, 0));
                }
                x += w;
            }
            info.characterCount = chars.Count;
            info.characterInfo = chars.ToArray();
            var mesh = info.meshInfo.Length > 0 && info.meshInfo[0].mesh != null ? info.meshInfo[0].mesh : new Mesh();
            mesh.vertices = verts.ToArray();
            Color32 col = color;
            info.meshInfo = new[] { new TMP_MeshInfo { mesh = mesh, vertices = verts.ToArray(), colors32 = Enumerable.Repeat(col, verts.Count).ToArray(), vertexCount = verts.Count } };
            shownAlpha = -1;
        }
        /// <summary>
        /// The flags are ignored and no mesh is touched here; the call only records the mean vertex
        /// alpha that ShownAlpha reports, whereas TextMeshPro pushes the edited vertex data to its
        /// meshes.
        /// </summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
            if (info == null || info.meshInfo.Length == 0) return;
            var cols = info.meshInfo[0].colors32;
            shownAlpha = cols.Length == 0 ? -1 : cols.Average(c => c.a / 255f);
        }
        public void UpdateVertexData() => UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        /// <summary>
        /// Empty in this stub; in TextMeshPro it applies the given mesh to the text's geometry.
        /// </summary>
        public void UpdateGeometry(Mesh mesh, int index) { }
        /// <summary>The alpha the characters are drawn with (from the last vertex colour update), else the text colour's.</summary>
        public float ShownAlpha => shownAlpha >= 0 && meshText == m_text ? shownAlpha : color.a;
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string t) { text = t; } }
        [Serializable] public class DropdownEvent : UnityEngine.Events.UnityEvent<int> { }
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        public TMP_Text captionText;
        [SerializeField] int m_Value;
        public int value
        {
            get => m_Value;
            set { int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1)); if (v == m_Value) return; m_Value = v; RefreshShownValue(); onValueChanged.Invoke(v); }
        }
        public void RefreshShownValue() { if (captionText != null && m_Value < options.Count) captionText.text = options[m_Value].text; }
    }
}
