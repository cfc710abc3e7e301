/*
 * Each frame in edit and play mode, sums the children's sizes along the layout axis plus the
 * default gaps and compares that with the group's own size. When the content fits, spacing returns
 * to spacingDefault; otherwise it is shifted by child count times childToSpacing and clamped by
 * spacingMin or spacingMax according to sign. Awake's Initialize turns off force-expand, caches
 * the RectTransform and records whether the group is horizontal; any group that is not a
 * HorizontalLayoutGroup is measured vertically.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public partial class LayoutGroupSpaceingAssistant : MonoBehaviour
    {
        void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Without a layout group it only caches its own RectTransform, and Update then does
        /// nothing.
        /// </summary>
        private void Initialize()
        {
            if (layoutGroup != null)
            {
                layoutGroup.childForceExpandWidth = false;
                layoutGroup.childForceExpandHeight = false;

                layoutRectTf = layoutGroup.GetComponent<RectTransform>();
                isHorizontal = layoutGroup is HorizontalLayoutGroup;
            }
            else
                layoutRectTf = transform as RectTransform;
        }

        // Update is called once per frame
        void Update()
        {
            if (layoutGroup == null)
                return;

            if (isHorizontal == true)
            {
                // Example: three children 100 wide with spacing 10 give 2 × 10 + 300 = 320.
                float targetRectWidth = (layoutRectTf.childCount - 1) * spacingDefault;
                for (int i = 0; i < layoutRectTf.childCount; i++)
                {
                    var child = layoutRectTf.GetChild(i) as RectTransform;
                    targetRectWidth += child.rect.width;
                }

                UpdateSpacing(targetRectWidth, layoutRectTf.rect.width);
            }
            else
            {
                float targetRectHeight = (layoutRectTf.childCount - 1) * spacingDefault;
                for (int i = 0; i < layoutRectTf.childCount; i++)
                {
                    var child = layoutRectTf.GetChild(i) as RectTransform;
                    targetRectHeight += child.rect.height;
                }

                UpdateSpacing(targetRectHeight, layoutRectTf.rect.height);
            }
        }

        private void UpdateSpacing(float preferred, float current)
        {
            // Strictly smaller content restores the default; equal size already takes the adjusted
            // branch.
            if (preferred < current)
                layoutGroup.spacing = spacingDefault;
            else
            {
                // Example: default 10, childToSpacing -2 and 3 children give 4, raised to
                // spacingMin if that is 6; a positive factor is capped by spacingMax instead.
                var spc = spacingDefault + layoutRectTf.childCount * childToSpacing;
                if (childToSpacing < 0F)
                    layoutGroup.spacing = Mathf.Max(spc, spacingMin);
                else
                    layoutGroup.spacing = Mathf.Min(spc, spacingMax);
            }
        }
    }
}
