/*
 * Fills the challenge-mode reward panel from a ChallengeResultData. The panel hides itself in
 * Awake and is shown only when Init runs. Init sets the tier icon, rank, score with its change,
 * the tier gauge and today's win count.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;
using Melvezo;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DuelResult
{
    public partial class ChallengeRewardsUI : MVUIPartBehaviour
    {
        [SceneObject("./RankNumberText")]
        Text rankNumberText;

        [SceneObject("./ScoreNumberText")]
        Text scoreNumberText;

        [SceneObject("./TierIcon_LargeNew_V3")]
        StateSelector_V3 tierIconSelector;

        [SceneObject("./TierGaugeBar")]
        MVProgressBar bar;

        [SceneObject("./TierGaugeBar/Text")]
        Text tierGaugeText;

        protected override void Awake()
        {
            base.Awake();

            gameObject.SetActive(false);
        }

        public void Init(DeulResult.DuelResultUI.ChallengeResultData data)
        {
            gameObject.SetActive(true);

            // 아이콘
            tierIconSelector.Set(data.TierIcon);

            // 순위
            FontManager.CheckDefaultFont(rankNumberText).text = string.Format("{0:#,###}", data.Rank);

            // 점수
            string score = string.Format(LocalizationDataRepository.TranslateText("Text/RankerListItem/Score"), data.Score);
            // The change uses the same localized score format as the total.
            string variation = string.Format(LocalizationDataRepository.TranslateText("Text/RankerListItem/Score"), data.ScoreVariation);
            
            // A positive change gets a leading "+", and zero shows as "-". A negative change keeps
            // its formatted text unchanged.
            if (data.ScoreVariation > 0)
            {
                variation = $"+{variation}";
            }
            else if (data.ScoreVariation == 0)
            {
                variation = "-";
            }

            // For example, a score text S and change text 20 show as "S(+20)".
            FontManager.CheckDefaultFont(scoreNumberText).text = $"{score}({variation})";

            // 게이지
            if (data.TierIcon.Contains("Platinum") || data.TierIcon.Contains("Top"))
            {
                bar.Value = 1f;
                tierGaugeText.text = "100%";
            }
            else
            {
                // The fill is Exp divided by ExpMax. The label shows the same ratio as a
                // percentage with one decimal.
                bar.Value = data.Exp / data.ExpMax;
                tierGaugeText.text = string.Format("{0:0.0}%", (data.Exp / data.ExpMax) * 100f);
            }

            // Today's win count is passed as a format argument before the translation is applied.
            todaysRecordNumberText.SetStringFormatArgs(new object[] { data.TodaysWin });
            todaysRecordNumberText.ApplyTranslate();
        }
    } 
}
