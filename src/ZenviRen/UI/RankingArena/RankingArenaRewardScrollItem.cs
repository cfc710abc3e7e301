/*
 * Builds the reward table rows: each row shows one arena tier with its icon, name, optional rank
 * note, minimum score and season rewards. RankingArenaRewardData pairs a tier record with a flag
 * for the player's own tier. RankingArenaRewardScrollItem reads that pair and fills its fixed set
 * of reward slots from the reward table.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Localization;

namespace ZenviRen.UI.RankingArena
{
    /// <summary>
    /// One tier entry for the reward list. IsMyTier only changes the row's highlight state.
    /// </summary>
    public class RankingArenaRewardData : IScrollItemData
    {
        public Data.CompetitiveArenaData CompetitiveArenaData;
        public bool IsMyTier;

        public RankingArenaRewardData(Data.CompetitiveArenaData data, bool isMyTier)
        {
            CompetitiveArenaData = data;
            IsMyTier = isMyTier;
        }
    }

    public class RankingArenaRewardScrollItem : ScrollItem
    {
        [SceneObject("./")]
        StateSelector.StateSelector_V3 selector;

        [SceneObject("./TierIcon")]
        StateSelector.StateSelector_V3 tierSelector;

        [SceneObject("./Text_Tier")]
        Text tierNameText;

        [SceneObject("./Text_Description")]
        Text description;

        [SceneObject("./Text_Score")]
        Text score;

        [SceneObject("./RewardGroup")]
        Transform rewardGroup;

        public override void SetData (IScrollItemData scrollData)
        {
            var data = scrollData as RankingArenaRewardData;

            var tierData = data.CompetitiveArenaData;

            // The selector state switches between the own-tier and normal row look.
            selector.Set(data.IsMyTier ? "MyRankListItemOn" : "MyRankListItemOff");

            tierSelector.Set(tierData.Icon);

            tierNameText.CheckDefaultFont().text = tierData.DisplayName;
            // For an icon name containing "Top", the rank note shows the number left after
            // removing "Top". For example, "Top10" shows 10.
            if (tierData.Icon.Contains("Top"))
            {
                var rank = tierData.Icon.Replace("Top", string.Empty).ToInt();
                description.SetTextTranslator("Text/RatingRangeListItem/Rank", rank);
                description.SetActive(true);
            }
            else
            {
                description.SetActive(false);
            }

            score.SetTextTranslator("Text/RatingRangeListItem/ScoreUpper", tierData.RangeMin);
            // The score text is always set but only shown when the tier's lower bound is above
            // zero.
            score.SetActive(tierData.RangeMin > 0);

            var rewardData = Data.DB.RewardDataRepository.GetRewardData(tierData.SeasonRewardName);
            // A tier with no reward record gets an empty list, so every slot below is hidden.
            var reward = rewardData == null ?
                new List<ProductData>() : rewardData.ToAvailableList();

            // Slot i shows reward i when it exists and is hidden otherwise. With 3 rewards and 5
            // slots, slots 0 to 2 show and slots 3 and 4 hide. Rewards beyond the slot count are
            // not shown.
            for (var i = 0; i < rewardGroup.childCount; ++i)
            {
                var targetGroup = rewardGroup.GetChild(i);
                if (i < reward.Count)
                {
                    targetGroup.SetActive(true);
                    targetGroup.FindChildByName<RewardIcon>("RewardIcon").SetData(reward[i]);
                    targetGroup.FindChildByName<Text>("Text").text = reward[i].Count.ToString();
                }
                else
                {
                    targetGroup.SetActive(false);
                }
            }
        }
    }
}
