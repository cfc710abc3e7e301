/*
 * Bakes a Gradient into a 256×1 RGBA texture and caches it per gradient. Later calls return the
 * cached texture, even after the gradient's keys change, until ClearTextureCache destroys every
 * cached texture and empties the cache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IxmeZa
{
    public static class GradientEx
    {
        const int TextureWidth = 256;

        static readonly Dictionary<Gradient, Texture2D> textureCache = new Dictionary<Gradient, Texture2D>();

        /// <summary>
        /// The gradient drawn into a one-pixel-high texture, left to right; made once per gradient
        /// and kept until ClearTextureCache.
        /// </summary>
        public static Texture2D CreateOrFindTexture(this Gradient gradient)
        {
            Texture2D texture;
            // A texture destroyed elsewhere compares equal to null in Unity, so its entry is
            // rebuilt and overwritten rather than returned.
            if (textureCache.TryGetValue(gradient, out texture) && texture != null)
                return texture;

            texture = new Texture2D(TextureWidth, 1, TextureFormat.RGBA32, false);
            texture.wrapMode = TextureWrapMode.Clamp;
            for (int x = 0; x < TextureWidth; x++)
                texture.SetPixel(x, 0, gradient.Evaluate(x / (float)(TextureWidth - 1)));
            texture.Apply();

            textureCache[gradient] = texture;
            return texture;
        }

        public static void ClearTextureCache()
        {
            foreach (var texture in textureCache.Values)
            {
                if (texture != null)
                    Object.Destroy(texture);
            }
            textureCache.Clear();
        }
    }
}
