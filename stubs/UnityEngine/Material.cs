// Stand-in for Unity's UnityEngine.Material and Shader: state holders for properties; nothing is drawn.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        internal Shader() {}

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
        Color m_Color = Color.white;
        Texture m_MainTexture;

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Color = source.m_Color;
            m_MainTexture = source.m_MainTexture;
            name = source.name;
        }

        // A blank material: what the engine gives for art it has not got.
        internal Material() {}

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
    }
}
