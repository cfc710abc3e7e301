using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class LayoutGroupSpaceingAssistant
    {
        [SerializeField] HorizontalOrVerticalLayoutGroup layoutGroup;
        /// <summary>
        /// Spacing while the children fit.
        /// </summary>
        [SerializeField] float spacingDefault;
        /// <summary>
        /// Spacing added per child when they don't fit (negative narrows).
        /// </summary>
        [SerializeField] float childToSpacing;
        [SerializeField] float spacingMin;
        [SerializeField] float spacingMax;

        RectTransform layoutRectTf;
        bool isHorizontal;
    }
}
