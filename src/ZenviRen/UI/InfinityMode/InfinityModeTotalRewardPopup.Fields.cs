using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeTotalRewardPopup
    {
        /// <summary>
        /// The last floor won, as a number in its text.
        /// </summary>
        [SerializeField] private TextTranslator stageText;
    }
}
