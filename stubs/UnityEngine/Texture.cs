// Stand-in for Unity's textures and sprites: state holders with a size; no pixels are drawn.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3,
    }

    public abstract class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
        FilterMode m_FilterMode = FilterMode.Bilinear;
        TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public float mipMapBias { get; set; }
        // The stand-in has no graphics device; the instance id stands for the native handle.
        public IntPtr GetNativeTexturePtr() { return new IntPtr(GetInstanceID()); }
    }

    public class Texture2D : Texture
    {
        TextureFormat m_Format = TextureFormat.RGBA32;
        Color[] m_Pixels = new Color[0];

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) {}

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain) {}

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_MipChain = mipChain;
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Pixels = new Color[Math.Max(0, width * height)];
        }

        // A blank texture: what the engine gives for art it has not got.
        internal Texture2D() : this(4, 4) {}

        bool m_MipChain = true;

        public TextureFormat format { get { return m_Format; } }

        // Levels halve down to 1x1.
        public int mipmapCount
        {
            get
            {
                if (!m_MipChain)
                    return 1;
                int levels = 1;
                for (int size = Math.Max(m_Width, m_Height); size > 1; size >>= 1)
                    levels++;
                return levels;
            }
        }

        // Copies the active render target's pixels; nothing is drawn into one, so they are clear.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.clear);
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0)
                return Color.clear;
            // Out-of-range coordinates are always clamped here, whatever wrapMode holds; Unity
            // clamps or repeats them according to the texture's wrap mode.
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
                return;
            m_Pixels[y * m_Width + x] = color;
        }

        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

        public Color32[] GetPixels32()
        {
            var pixels = new Color32[m_Pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = m_Pixels[i];
            return pixels;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        public void Apply() {}
        public void Apply(bool updateMipmaps) {}
        /// <summary>
        /// makeNoLongerReadable is ignored, so the pixels can still be read afterwards; in Unity, a
        /// texture made non-readable this way can no longer be read from script.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) {}

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[Math.Max(0, width * height)];
            return true;
        }

        // The stand-in reads the size from a PNG header; the pixels stay blank.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// markNonReadable is ignored and the format stays as it was; in Unity, the texture takes a
        /// format suited to the image and, with markNonReadable set, can no longer be read.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (ImageConversion.JpegSize(data, out int jw, out int jh))
            {
                Resize(jw, jh);
                return true;
            }
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
                return false;
            int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            Resize(w, h);
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;
        Vector4 m_Border;

        // A blank sprite: what the engine gives for art it has not got.
        internal Sprite()
        {
            m_Texture = new Texture2D();
            m_Rect = new Rect(0f, 0f, m_Texture.width, m_Texture.height);
            m_Pivot = new Vector2(m_Rect.width / 2f, m_Rect.height / 2f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            var sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            // The pivot is given normalised and kept in pixels, as the engine reports it.
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        public Texture2D texture { get { return m_Texture; } }

        // The sprite's mesh: its rect as a quad around the pivot, in world units.
        public Vector2[] vertices
        {
            get
            {
                float l = -m_Pivot.x / m_PixelsPerUnit, b = -m_Pivot.y / m_PixelsPerUnit;
                float r = (m_Rect.width - m_Pivot.x) / m_PixelsPerUnit, t = (m_Rect.height - m_Pivot.y) / m_PixelsPerUnit;
                return new[] { new Vector2(l, t), new Vector2(r, t), new Vector2(r, b), new Vector2(l, b) };
            }
        }

        public Vector2[] uv
        {
            get
            {
                float w = m_Texture != null && m_Texture.width > 0 ? m_Texture.width : 1f;
                float h = m_Texture != null && m_Texture.height > 0 ? m_Texture.height : 1f;
                float l = m_Rect.xMin / w, r = m_Rect.xMax / w, b = m_Rect.yMin / h, t = m_Rect.yMax / h;
                return new[] { new Vector2(l, t), new Vector2(r, t), new Vector2(r, b), new Vector2(l, b) };
            }
        }

        /// <summary>
        /// The mesh is always a single quad of two triangles; by default, Unity's Sprite.Create
        /// makes a tight mesh that follows the texture's opaque pixels.
        /// </summary>
        public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public Vector4 border { get { return m_Border; } }

        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit);
                Vector2 center = new Vector2((m_Rect.width / 2f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2f - m_Pivot.y) / m_PixelsPerUnit);
                return new Bounds(center, size);
            }
        }
    }
}
