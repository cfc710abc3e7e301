using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.DuelResult
{
    public partial class ChallengeRewardsUI
    {
        /// <summary>
        /// Today's wins, as the number in its text.
        /// </summary>
        [SerializeField] private TextTranslator todaysRecordNumberText;
    }
}
