/*
 * Lays out a RectTransform to fill its parent with fixed edge offsets. When cover mode is on and
 * an enabled NotchSupport sits above it, it widens those edges by the notch margins and locks the
 * RectTransform's properties against editing. It also runs in edit mode, recomputing on Start and
 * whenever ForceHorizontal changes, and can swap the resulting width and height.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ZenviRen.UI;
using Melvezo;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public partial class NotchSupportHelper : MonoBehaviour
    {
        RectTransform rectTransform
        {
            get
            {
                // The transform is cached lazily; UpdateCoverMode later reads rectTm directly,
                // after this getter has filled it.
                if (rectTm == null)
                    rectTm = GetComponent<RectTransform>();

                return rectTm;
            }
        }

        public bool ForceHorizontal
        {
            get { return forceHorizontal; }
            set
            {
                forceHorizontal = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            UpdateCoverMode();
        }

        [UnityHandler]
        void Start()
        {
            Refresh();
        }

        void UpdateCoverMode()
        {
            if(useCover)
            {
                NotchSupport notch = rectTransform.GetComponentInParent<NotchSupport>();

                if(notch != null && NotchSupport.Enabled)
                {
                    // Releases the previously driven properties, then drives all of them again
                    // with a fresh tracker.
                    tracker.Clear();
                    tracker = new DrivenRectTransformTracker();
                    tracker.Add(this, rectTransform, DrivenTransformProperties.All);
                    rectTransform.anchorMax = Vector2.one;
                    rectTransform.anchorMin = Vector2.zero;
                    rectTransform.anchoredPosition3D = Vector3.zero;
                    rectTransform.pivot = Vector2.one * 0.5f;
                    rectTransform.sizeDelta = Vector2.zero;
                    // The margins are scaled by MarginRatio and push the edges outward.
                    // MarginRight 40, ratio 0.5 and left 10 give offsetMin.x = -20 + 10 = -10.
                    rectTransform.offsetMin = -new Vector2(notch.MarginRight, notch.MarginBottom) * notch.MarginRatio + new Vector2(left, bottom);
                    rectTransform.offsetMax = new Vector2(notch.MarginLeft, notch.MarginTop) * notch.MarginRatio + new Vector2(right, top);                    
                    if (forceHorizontal) 
                    {
                        // Swaps the width and height of the rect just laid out.
                        Rect r = rectTm.rect;
                        rectTm.SetSizeWithCurrentAnchors(new Vector2(r.height, r.width));
                    }
                    return;
                }
            }

            // Disable
            tracker.Clear();
            // Without cover, the tracker is cleared so the properties can be edited again, and
            // only the fixed offsets apply.
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchoredPosition3D = Vector3.zero;
            rectTransform.pivot = Vector2.one * 0.5f;
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.offsetMin = new Vector2(left, bottom);
            rectTransform.offsetMax = new Vector2(right, top);
            if (forceHorizontal)
            {
                Rect r = rectTm.rect;
                rectTm.SetSizeWithCurrentAnchors(new Vector2(r.height, r.width));
            }
        }
    }
}
