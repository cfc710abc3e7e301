using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public partial class NarrationBox
    {
        [SerializeField] Text text;
        [SerializeField] RectTransform textRectTransform;
        /// <summary>
        /// The box's background, tinted by the narration's colour.
        /// </summary>
        [SerializeField] Image boxColor;
        /// <summary>
        /// Sizes the box to its text, up to a maximum.
        /// </summary>
        [SerializeField] ContentSizeAdjuster sizeAdjuster;

        /// <summary>
        /// Where the box rests while shown, and where it slides in from and out to.
        /// </summary>
        Vector3 templatePosition;
        Vector3 offscreenPosition;
    }
}
