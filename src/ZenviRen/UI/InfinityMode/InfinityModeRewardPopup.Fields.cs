using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeRewardPopup
    {
        /// <summary>
        /// The floor won and the next floor, as numbers in their texts.
        /// </summary>
        [SerializeField] private TextTranslator stageText;
        [SerializeField] private TextTranslator nextStageText;

        /// <summary>
        /// The inactive template of a next floor's reward (a RewardIcon and a "Text" count below
        /// it).
        /// </summary>
        [SerializeField] private GameObject nextRewardItem;
    }
}
