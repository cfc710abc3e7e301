// Stand-in for Unity's renderers and meshes (Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer,
// MeshFilter, Mesh, MaterialPropertyBlock, TextMesh): state holders; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        [NonSerialized] MaterialPropertyBlock m_Block;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// Unity sets isVisible from camera culling, but here it is only the enabled flag and
        /// whether the object is active in the hierarchy.
        /// </summary>
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; } }

        // Reading material gives the renderer its own copy of the shared one, as the engine does.
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared == null)
                    return null;
                if (!m_Instanced.Contains(shared))
                {
                    var copy = new Material(shared);
                    copy.name = shared.name + " (Instance)";
                    m_Instanced.Add(copy);
                    m_Materials[0] = copy;
                    return copy;
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Material shared = m_Materials[i];
                    if (shared != null && !m_Instanced.Contains(shared))
                    {
                        var copy = new Material(shared);
                        copy.name = shared.name + " (Instance)";
                        m_Instanced.Add(copy);
                        m_Materials[i] = copy;
                    }
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        [NonSerialized] readonly List<Material> m_Instanced = new List<Material>();

        /// <summary>
        /// Unity gives the world-space box around the drawn geometry, but here it is always a
        /// zero-size box at the transform's position.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties; }
    }

    public class MeshRenderer : Renderer {}

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] float m_Time = 5f;
        [SerializeField] bool m_Emitting = true;

        public float time { get { return m_Time; } set { m_Time = value; } }
        public bool emitting { get { return m_Emitting; } set { m_Emitting = value; } }

        /// <summary>
        /// Does nothing, where Unity removes the trail's points; this stub keeps no points to
        /// remove.
        /// </summary>
        public void Clear() {}
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        // Reading mesh gives the filter its own copy of the shared one.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    return m_Mesh;
                }
                if (!m_Mesh.m_Instance)
                {
                    Mesh copy = Object.Instantiate(m_Mesh);
                    copy.m_Instance = true;
                    m_Mesh = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] int[] m_Triangles = new int[0];
        [SerializeField] Vector2[] m_Uv = new Vector2[0];
        [SerializeField] Vector3[] m_Normals = new Vector3[0];
        [SerializeField] Color32[] m_Colors32 = new Color32[0];
        [NonSerialized] internal bool m_Instance;

        public Mesh() {}

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Color32[] colors32 { get { return (Color32[])m_Colors32.Clone(); } set { m_Colors32 = value != null ? (Color32[])value.Clone() : new Color32[0]; } }
        public int vertexCount { get { return m_Vertices.Length; } }

        public void Clear() { Clear(true); }

        /// <summary>
        /// keepVertexLayout is ignored; in Unity it keeps only the vertex attribute layout, and the
        /// data is cleared either way, as here.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            m_Uv = new Vector2[0];
            m_Normals = new Vector3[0];
            m_Colors32 = new Color32[0];
        }

        // Each vertex's normal: the normalised sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var normals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                normals[a] += n;
                normals[b] += n;
                normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++)
                normals[i] = normals[i].normalized;
            m_Normals = normals;
        }

    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public bool isEmpty { get { return m_Values.Count == 0; } }

        public void Clear() { m_Values.Clear(); }

        public void SetFloat(string name, float value) { m_Values[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
        public void SetColor(string name, Color value) { m_Values[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }
        public void SetTexture(string name, Texture value) { m_Values[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { m_Values[nameID] = value; }
        public void SetVector(string name, Vector4 value) { m_Values[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { m_Values[nameID] = value; }

        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return m_Values.TryGetValue(nameID, out object v) && v is float f ? f : 0f; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return m_Values.TryGetValue(nameID, out object v) && v is Color c ? c : default(Color); }
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize;
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] TextAnchor m_Anchor;
        [SerializeField] TextAlignment m_Alignment;
        [SerializeField] float m_CharacterSize = 1f;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] Color m_Color = Color.white;

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
        public TextAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
