/*
 * Thin wrapper that applies sprite, tint, size and anchoring changes to one UI Image and its
 * RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public class CharacterBoxBackgroundImage
    {
        public Image ImageComponent { get; private set; }

        public CharacterBoxBackgroundImage(Image backgroundImageComponent)
        {
            ImageComponent = backgroundImageComponent;
        }

        public void ChangeSpriteTo(Sprite sprite)
        {
            ImageComponent.sprite = sprite;
        }

        public void ChangeColorTo(Color color)
        {
            ImageComponent.color = color;
        }

        public void ResizeTo(Vector2 size)
        {
            ImageComponent.rectTransform.sizeDelta = size;
        }

        /// <summary>
        /// Both anchors and the pivot are set to the same corner and the offset is zeroed, so the
        /// image sits flush in that corner of its parent and sizeDelta equals its real size.
        /// </summary>
        public void AlignAnchorAs(CharacterBoxPlacement placement)
        {
            ImageComponent.rectTransform.anchorMin = placement.Pivot();
            ImageComponent.rectTransform.anchorMax = placement.Pivot();
            ImageComponent.rectTransform.pivot = placement.Pivot();
            ImageComponent.rectTransform.anchoredPosition = Vector3.zero;
        }

        public Vector2 TextureSize()
        {
            // Size of the sprite's area within its texture; a sprite must already be assigned.
            return ImageComponent.sprite.textureRect.size;
        }
    }
}
