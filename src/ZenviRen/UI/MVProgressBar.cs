/*
 * Sizes a group of UI images to show a progress fraction. Setting Value or MaxWidth runs
 * UpdateProgress over every non-null image in the list. Simple, sliced and tiled images are
 * resized in width from their left edge. Filled images get their fill amount set instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.UI 
{
    public class MVProgressBar : UIBehaviour
    {
        [SerializeField]
        float maxWidth;
        [SerializeField]
        List<Image> progressImageList = new List<Image>();
        /// <summary>
        /// 0.0f - 1.0f.
        /// </summary>
        [SerializeField]
        float value_ = 1.0f;
        [SerializeField]
        float padding = 3.0f;

        /// <summary>
        /// The setter clamps to the 0 to 1 range before redrawing, so 1.5 is stored as 1.
        /// </summary>
        public float Value
        {
            get { return value_; }
            set
            {
                value_ = value;
                value_ = Mathf.Min(value_, 1.0f);
                value_ = Mathf.Max(value_, 0.0f);
                UpdateProgress();
            }
        }

        public float MaxWidth
        {
            get { return maxWidth; }
            set
            {
                // Not clamped, and the images are redrawn with the current Value.
                maxWidth = value;
                UpdateProgress();
            }
        }

        void UpdateProgress()
        {
            foreach (Image progressImage in progressImageList)
            {
                if (progressImage == null)
                    continue;
                switch (progressImage.type)
                {
                    case Image.Type.Sliced:
                    case Image.Type.Tiled:
                    case Image.Type.Simple:
                        // A pivot x of 0 keeps the left edge in place, so the bar grows to the
                        // right.
                        progressImage.rectTransform.pivot = progressImage.rectTransform.pivot.OverrideX(0);
                        if (Value > 0.0f)
                        {
                            // The sprite's left and right borders add up to the smallest width at
                            // which a sliced image still draws both ends.
                            float minWidth = progressImage.sprite != null ? progressImage.sprite.border.x + progressImage.sprite.border.z : 0.0f;
                            // With maxWidth 200 and padding 3, Value 0.5 gives 103, and Value 1
                            // gives 203, which is cut to 200. The result is then raised to at
                            // least minWidth.
                            float width = Value * maxWidth + padding;
                            width = Mathf.Min(width, maxWidth);
                            width = Mathf.Max(width, minWidth);
                            progressImage.rectTransform.sizeDelta = progressImage.rectTransform.sizeDelta.OverrideX(width);
                        }
                        else
                        {
                            // At zero the width becomes 0, not minWidth, so no border stub is
                            // drawn.
                            progressImage.rectTransform.sizeDelta = progressImage.rectTransform.sizeDelta.OverrideX(0);
                        }
                        break;
                    case Image.Type.Filled:
                        // Filled images use the fraction directly and ignore maxWidth and padding.
                        progressImage.fillAmount = Value;
                        break;
                }
            }
        }
    }
}
