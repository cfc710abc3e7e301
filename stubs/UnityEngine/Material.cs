// Stand-in for Unity's UnityEngine.Material and Shader: state holders for properties; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        internal Shader() {}

        /// <summary>
        /// Any name gives a fresh Shader here, and two calls with one name give two distinct
        /// objects. Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            var shader = new Shader();
            shader.name = name;
            return shader;
        }

        public static int PropertyToID(string name) { return Animator.StringToHash(name); }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Texture m_MainTexture;
        [NonSerialized] Dictionary<int, object> m_Properties = new Dictionary<int, object>();
        [NonSerialized] HashSet<string> m_Keywords = new HashSet<string>();
        int m_RenderQueue = -1;

        static readonly int s_ColorId = Shader.PropertyToID("_Color");

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_MainTexture = source.m_MainTexture;
            m_RenderQueue = source.m_RenderQueue;
            m_Properties = new Dictionary<int, object>(source.m_Properties);
            m_Keywords = new HashSet<string>(source.m_Keywords);
            name = source.name;
        }

        // A blank material: what the engine gives for art it has not got.
        internal Material() {}

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return GetColor(s_ColorId, Color.white); } set { m_Properties[s_ColorId] = value; } }
        public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
        public int renderQueue { get { return m_RenderQueue; } set { m_RenderQueue = value; } }

        // The blank shader has one pass and declares no properties: a material has those set on it.
        public int passCount { get { return 1; } }
        public bool SetPass(int pass) { return pass == 0; }

        /// <summary>
        /// This is true only once a value has been set under this ID, by a Set call or by copying
        /// from another material. Unity answers from the properties the shader declares, whether or
        /// not the material has set them.
        /// </summary>
        public bool HasProperty(string name) { return m_Properties.ContainsKey(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return m_Properties.ContainsKey(nameID); }

        public void SetFloat(string name, float value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { m_Properties[nameID] = value; }
        public void SetInt(string name, int value) { m_Properties[Shader.PropertyToID(name)] = (float)value; }
        public void SetInt(int nameID, int value) { m_Properties[nameID] = (float)value; }
        public void SetColor(string name, Color value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { m_Properties[nameID] = value; }
        public void SetVector(string name, Vector4 value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { m_Properties[nameID] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }

        public void SetTexture(int nameID, Texture value)
        {
            m_Properties[nameID] = value;
            if (nameID == Shader.PropertyToID("_MainTex"))
                m_MainTexture = value;
        }

        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return m_Properties.TryGetValue(nameID, out object v) && v is float f ? f : 0f; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name), default(Color)); }
        public Color GetColor(int nameID) { return GetColor(nameID, default(Color)); }
        Color GetColor(int nameID, Color fallback) { return m_Properties.TryGetValue(nameID, out object v) && v is Color c ? c : fallback; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

        public Texture GetTexture(int nameID)
        {
            if (nameID == Shader.PropertyToID("_MainTex"))
                return m_MainTexture;
            return m_Properties.TryGetValue(nameID, out object v) ? v as Texture : null;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (KeyValuePair<int, object> pair in mat.m_Properties)
                m_Properties[pair.Key] = pair.Value;
            m_MainTexture = mat.m_MainTexture;
            m_Keywords = new HashSet<string>(mat.m_Keywords);
        }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
    }
}
