/*
 * Holds the ranking arena rewards popup's translated score label.
 */
using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.Modal
{
    public partial class RankingArenaRewardsPopup
    {
        [SerializeField] private TextTranslator scoreText;
    }
}
