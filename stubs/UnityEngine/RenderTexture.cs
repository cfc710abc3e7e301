// Stand-in for Unity's UnityEngine.RenderTexture, Graphics and GL: render targets are state holders with a
// size; nothing is drawn into them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Shadowmap = 3,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        DefaultHDR = 9,
        R8 = 16,
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2,
    }

    public class RenderTexture : Texture
    {
        static RenderTexture s_Active;
        static readonly List<RenderTexture> s_Temporary = new List<RenderTexture>();

        int m_Depth;
        RenderTextureFormat m_Format;
        bool m_Created;
        [NonSerialized] bool m_TemporaryInUse;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) {}

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
        }

        // A blank render texture: what the engine gives for art it has not got.
        internal RenderTexture() : this(256, 256, 0) {}

        internal static void ResetAll()
        {
            s_Active = null;
            s_Temporary.Clear();
        }

        public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }

        public int depth { get { return m_Depth; } set { m_Depth = value; } }
        public RenderTextureFormat format { get { return m_Format; } set { m_Format = value; } }

        /// <summary>
        /// Create only sets a flag and always returns true, whereas Unity allocates the texture on
        /// the graphics device and can fail.
        /// </summary>
        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public bool IsCreated() { return m_Created; }
        public void DiscardContents() {}

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }

        // A free temporary texture of the same size and format is reused; otherwise a new one is made.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            foreach (RenderTexture rt in s_Temporary)
            {
                if (!rt.m_TemporaryInUse && rt != null && rt.m_Width == width && rt.m_Height == height && rt.m_Depth == depthBuffer && rt.m_Format == format)
                {
                    rt.m_TemporaryInUse = true;
                    return rt;
                }
            }
            var created = new RenderTexture(width, height, depthBuffer, format);
            created.m_TemporaryInUse = true;
            created.Create();
            // Unlike Unity, which frees temporary textures left unused for a few frames, this pool
            // keeps every texture it makes until ResetAll clears it.
            s_Temporary.Add(created);
            return created;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (!ReferenceEquals(temp, null))
                temp.m_TemporaryInUse = false;
        }
    }

    public class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
        /// <summary>
        /// Both Blit overloads do nothing, and they do not set RenderTexture.active to dest as
        /// Unity's Blit does.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) {}
        public static void Blit(Texture source, RenderTexture dest, Material mat) {}
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) {}
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) {}
    }

    // Immediate-mode drawing into the active render target: nothing is drawn.
    public sealed class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) {}
        public static void PushMatrix() {}
        public static void PopMatrix() {}
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) {}
    }
}
