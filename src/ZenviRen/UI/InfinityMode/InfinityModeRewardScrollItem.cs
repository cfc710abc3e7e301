/*
 * Fills one wave row of a reward list with the wave number and a reward icon and count for each
 * child of the reward group. A flag in the data chooses between first-clear and repeat rewards.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI;
using ZenviRen.UI.StateSelector;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.InfinityMode
{
    public class InfinityModeRewardScrollItem : ScrollItem
    {
        [SceneObject("./Text_Wave")]
        private Text waveNameText;
        [SceneObject("./RewardGroup")]
        private Transform rewardGroup;
        public override void SetData(IScrollItemData scrollData)
        {
            var data = scrollData as InfinityModeRewardScrollData;
            waveNameText.text = data.WaveNumber.ToString();
            var rewardInfo = !data.IsFirstReward ? data.StageData.RepeatWinReward : data.StageData.FirstWinReward;
            var rewardData = RewardDataRepository.GetRewardData(rewardInfo);
            // A missing reward entry leaves an empty list, which hides every child.
            var rewardList = (rewardData == null) ? new List<ProductData>() : rewardData.ToAvailableList();
            // The children of rewardGroup are the fixed slots; with four children and one reward,
            // child 0 is shown and the other three are hidden.
            for (int i = 0; i < rewardGroup.childCount; i++)
            {
                var go = rewardGroup.GetChild(i);
                if (i < rewardList.Count)
                {
                    go.SetActive(true);
                    go.FindChildByName<RewardIcon>("RewardIcon").SetData(rewardList[i]);
                    go.FindChildByName<Text>("Text").text = rewardList[i].Count.ToString();
                }
                else
                {
                    go.SetActive(false);
                }
            }
        }
    }
}
