/*
 * Lines up the RectTransform children along a direction at fixed spacing, once on Awake and again
 * whenever Align is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class SimpleLayoutRepeater : MonoBehaviour
    {
        private void Awake()
        {
            Align();
        }

        public void Align()
        {
            var dir = direction.normalized;

            var total = 0f;

            foreach (Transform child in transform)
            {
                var rt = child.GetComponent<RectTransform>();
                if (rt != null)
                {
                    // Children without a RectTransform are skipped and take no step. With spacing
                    // 50 and direction (0, -2), normalized to (0, -1), the positions are (0, 0),
                    // (0, -50) and (0, -100).
                    rt.anchoredPosition = dir * total;
                    total += spacing;
                }
            }
        }
    }
}
