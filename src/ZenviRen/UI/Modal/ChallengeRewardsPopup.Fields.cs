/*
 * Holds the challenge rewards popup's three translated labels: title, score and outcome.
 */
using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.Modal
{
    public partial class ChallengeRewardsPopup
    {
        [SerializeField] private TextTranslator titleText;
        [SerializeField] private TextTranslator scoreText;
        [SerializeField] private TextTranslator outcomeText;
    }
}
