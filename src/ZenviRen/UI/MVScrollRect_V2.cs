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
            if (viewport == null)
                viewport = transform.Find("Viewport") as RectTransform;
            if (content == null && viewport != null)
                content = viewport.Find("Content") as RectTransform;
        }
    }
}
