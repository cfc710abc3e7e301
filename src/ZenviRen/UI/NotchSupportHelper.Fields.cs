using UnityEngine;

namespace ZenviRen.UI
{
    public partial class NotchSupportHelper
    {
        /// <summary>
        /// Whether the panel is laid out inside the notch margins.
        /// </summary>
        [SerializeField] bool useCover;
        [SerializeField] bool forceHorizontal;
        /// <summary>
        /// The user's offsets, added to the margins.
        /// </summary>
        [SerializeField] float left;
        [SerializeField] float right;
        [SerializeField] float top;
        [SerializeField] float bottom;

        RectTransform rectTm;
        DrivenRectTransformTracker tracker;
    }
}
