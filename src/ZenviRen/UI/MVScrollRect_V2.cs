using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// A plain scroll rect for content laid out by its own layout group (the shop's list of
    /// groups). Unless set, its viewport and content are those of a default scroll view: the
    /// "Viewport" child and its "Content" child.
    /// </summary>
    public class MVScrollRect_V2 : ScrollRect
    {
        protected override void Awake()
        {
            base.Awake();
            var viewportChild = viewport == null ? transform.Find("Viewport") : null;
            if (viewportChild != null)
                viewport = viewportChild.GetComponent<RectTransform>();
            var contentChild = content == null && viewport != null ? viewport.Find("Content") : null;
            if (contentChild != null)
                content = contentChild.GetComponent<RectTransform>();
        }
    }
}
