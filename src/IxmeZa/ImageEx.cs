using UnityEngine;
using UnityEngine.UI;

namespace IxmeZa
{
    public static class ImageEx
    {
        /// <summary>
        /// Sizes the image to the given height, its width following the sprite's proportions.
        /// Without a sprite only the height is set.
        /// </summary>
        public static void ResizeImageWithHeight(this Image image, float height)
        {
            var rect = image.rectTransform;
            var sprite = image.sprite;
            float width = rect.sizeDelta.x;
            if (sprite != null && sprite.rect.height > 0f)
                width = sprite.rect.width / sprite.rect.height * height;
            rect.sizeDelta = new Vector2(width, height);
        }
    }
}
