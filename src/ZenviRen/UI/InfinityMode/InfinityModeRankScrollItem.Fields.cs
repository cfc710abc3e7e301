using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeRankScrollItem
    {
        /// <summary>
        /// The floor reached and the turns taken, as numbers in their text.
        /// </summary>
        [SerializeField] private TextTranslator scoreText;
    }
}
