/*
 * Captures a character box template's layout once, as plain values, from its RectTransform and
 * vanish point; BackgroundType is the only value set afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public class CharacterBoxTemplateData
    {
        public Vector2 LocalPosition { get; private set; }
        public Vector2 Size { get; private set; }
        public Vector2 VanishingDirection { get; private set; }
        public Vector2 RectCenter { get; private set; }

        /// <summary>
        /// True when the height exceeds twice the width: 100 by 250 is large, 100 by 200 is not.
        /// </summary>
        public bool IsLargeType => Size.x * 2 < Size.y;

        public CharacterBoxBackgroundType BackgroundType { get; set; }

        public CharacterBoxTemplateData(CharacterBoxTemplate template)
        {

            RectTransform rectTransform = template.GetComponent<RectTransform>();

            LocalPosition = rectTransform.localPosition;
            Size = rectTransform.sizeDelta;
            // Only the direction to the vanish point is kept, as a unit vector; a zero offset
            // stays zero.
            VanishingDirection = template.VanishPoint.anchoredPosition.normalized;
            RectCenter = rectTransform.rect.center;
        }
    }
}
