/*
 * One tier row of the rating range list. It shows the tier name and icon, an optional description,
 * and the minimum score. It also shows up to as many season rewards as the RewardGroup has child
 * slots. The description is chosen by the icon name. "Top" icons show a rank, "Platinum" icons
 * show a top-percent bracket, and any other icon shows none.
 */
using static ZenviRen.Data.DB;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.StateSelector;
using ZenviRen.Localization;

namespace ZenviRen.UI.ArenaPreparation
{
    public class RatingRangeListItem : ScrollItem
    {
        [SceneObject("./")] private StateSelector_V3 myTierSelector;
        [SceneObject("./TierIconGroup")] private StateSelector_V3 tierIconSelector;
        [SceneObject("./Text_Tier")] private Text tierNameText;
        [SceneObject("./Text_Description")] private Text description;
        [SceneObject("./Text_Score")] private Text score;
        [SceneObject("./RewardGroup")] private Transform rewardGroup;

        public override void SetData(IScrollItemData scrollData)
        {
            Data.AdvancedArenaTierData data = scrollData as Data.AdvancedArenaTierData;
            // SetData always resets the highlight to off. Only a later ChangeToMyTier call turns
            // it on again.
            myTierSelector.Set("MyRankListItemOff");
            tierNameText.CheckDefaultFont().text = data.DisplayName;
            tierIconSelector.Set(data.Icon);

            if (data.Icon.Contains("Top"))
            {
                // Whatever remains of the icon name after removing "Top" is parsed as the rank
                // number passed to the translation.
                description.SetTextTranslator("Text/RatingRangeListItem/Rank", data.Icon.Replace("Top", string.Empty).ToInt(10));
                description.SetActive(true);
            }
            else if(data.Icon.Contains("Platinum"))
            {
                // The suffix after "Platinum" selects the bracket.
                int platinumRank = data.Icon.Replace("Platinum", string.Empty).ToInt(3);
                int topRange = 10;
                // Suffix 1 maps to top 4 percent, 2 to 7 and 3 to 10. Any other number keeps the
                // default of 10. For example, "Platinum2" gives 7.
                switch(platinumRank)
                {
                    case 1:
                        topRange = 4;
                        break;
                    case 2:
                        topRange = 7;
                        break;
                    case 3:
                        topRange = 10;
                        break;
                }
                description.SetTextTranslator("Text/RatingRangeListItem/TopPercent", topRange);
                description.SetActive(true);
            }
            else
            {
                description.SetActive(false);
            }
            score.SetTextTranslator("Text/RatingRangeListItem/ScoreUpper", data.ScoreMinRange);
            // Tiers whose minimum score is 0 or lower show no score line.
            score.SetActive(data.ScoreMinRange > 0);

            List<ProductData> rewardList = RewardDataRepository.GetAvilableRewardList(data.SeasonRewardName);

            // The reward slots are the existing children of rewardGroup. The first
            // rewardList.Count slots are filled and the rest are hidden. Rewards beyond the number
            // of slots are not shown.
            for (int i = 0; i < rewardGroup.childCount; i++)
            {
                Transform child = rewardGroup.GetChild(i);
                if (i < rewardList.Count)
                {
                    child.SetActive(true);
                    child.FindChildByName<RewardIcon>("RewardIcon").SetData(rewardList[i]);
                    child.FindChildByName<Text>("Text").text = rewardList[i].Count.ToString();
                }
                else
                {
                    child.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Called by RatingRangeList for the player's tier. The highlight stays until the next
        /// SetData.
        /// </summary>
        public void ChangeToMyTier()
        {
            myTierSelector.Set("MyRankListItemOn");
        }
    }
}
