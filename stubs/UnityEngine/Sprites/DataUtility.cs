// Stand-in for Unity's UnityEngine.Sprites.DataUtility: a sprite's inner UVs, from its rects.
namespace UnityEngine.Sprites
{
    public sealed class DataUtility
    {
        // The sprite's rect inside its texture, less its border, in 0..1 texture space.
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            Texture2D tex = sprite.texture;
            if (tex == null || tex.width == 0 || tex.height == 0)
                return new Vector4(0f, 0f, 1f, 1f);
            Rect r = sprite.textureRect;
            Vector4 b = sprite.border;
            return new Vector4((r.x + b.x) / tex.width, (r.y + b.y) / tex.height, (r.xMax - b.z) / tex.width, (r.yMax - b.w) / tex.height);
        }
    }
}
