/*
 * Keeps a number of copies of a child named "Divider" active under this object, capped at
 * DIVIDER_LIMIT. Setting DividerCount or enabling the component clones the template until enough
 * children exist, then activates only the first count + 1 children. While the component is
 * enabled, a tracker marks the template's anchors and anchored position as driven.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using Melvezo;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public class Ruler : UIBehaviour
    {
        [SerializeField]
        int dividerCount;

        public int DividerCount { get { return dividerCount; } set { dividerCount = value; UdpateDivider(); } }

        DrivenRectTransformTracker tracker = new DrivenRectTransformTracker();

        /// <summary>
        /// Upper bound on the dividers shown, whatever dividerCount asks for.
        /// </summary>
        private const int DIVIDER_LIMIT = 100;

        protected override void OnEnable()
        {
            base.OnEnable();

            UdpateDivider();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Releases the driven properties so the Divider can be edited again while the
            // component is disabled.
            tracker.Clear();
        }

        void UdpateDivider()
        {
            RectTransform divider = transform.FindChildByName<RectTransform>("Divider");

            // Without a template, nothing is created or toggled.
            if (!divider)
                return;

            tracker.Clear();
            tracker.Add(this, divider, DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.AnchorMin | DrivenTransformProperties.AnchorMax);

            // The loop below starts at childCount - 1, and every child counts, including the
            // template; with only the template present and a count of 3, it makes 3 clones, giving
            // 4 children.
            int displayCount = Mathf.Min(dividerCount, DIVIDER_LIMIT);

            // init
            for (int i = transform.childCount - 1; i < displayCount; i++)
            {
                var item = Instantiate(divider, transform);
                // 從 Y19.4、InGame 這兩個 Layout 非預期顯示出來確認過，
                // 在 AddComponent 後 Unity 會自己加上 DontSave flag，因此即使發生預期外行為，
                // 使用者若在 Editor 中儲存，亦不會被存到 Scene 之中
                // 但後續的 GameObject.Instantiate 似乎不會自己帶 DontSave flag，因此要手動設一次
                item.gameObject.hideFlags = HideFlags.DontSave;
            }

            // Activates the template plus displayCount copies and hides any extras left over from
            // a larger earlier count; the extras are kept, not destroyed.
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).SetActive(i < displayCount + 1);
        }
    }
}
