/*
 * Fills one tier row of the tier-up reward list. It sets the Current or Locked state and the arena
 * name and number, fills the slots already under the item from the tier's promote reward, and
 * shows a plus icon when there is more than one reward.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Rank
{
    public class ArenaTierUpRewardItem : ScrollItem
    {
        [SceneObject("./")]
        private StateSelector.StateSelector_V3 selector;
        
        [SceneObject("./Text_Arena")] 
        private Text arenaNameText;
        
        [SceneObject("./Text_ArenaNumber")] 
        private Text arenaNumberText;

        [SceneObject("./PlusIcon")]
        private Transform plusIcon;
        
        private List<RewardSlot_V2> rewardSlotList;

        protected override void Awake()
        {
            base.Awake();
            // Slots are collected once, in hierarchy order. SetData only fills or hides these, so
            // rewards beyond the slot count are not shown.
            rewardSlotList = new List<RewardSlot_V2>(GetComponentsInChildren<RewardSlot_V2>());
        }

        public override void SetData(IScrollItemData scrollData)
        {
            var data = scrollData as ArenaTierUpRewardData;

            if (data.IsCurrent)
            {
                selector.Set("Current");
            }
            else
            {
                selector.Set("Locked");
            }
            

            // arena number
            if(PVPTierDataRepository.Last().Index == data.TierData.Index)
            {
                // The repository's last tier is labelled as the ranking arena with no number.
                // Every other tier shows Index+1, so Index 0 displays "1".
                arenaNameText.SetTextTranslator("Text/UIHistory/UIHistoryData/Name/RankingArena");
                arenaNumberText.text = string.Empty;
            }
            else
            {
                arenaNameText.SetTextTranslator("Text/DuelTypeName/RankingPVP");
                arenaNumberText.text = (data.TierData.Index + 1).ToString();    
            }
            
            
            // reward group build
            string rewardKey = data.TierData.PromoteRewardName;
            // An empty promote reward key gives an empty RewardData instead of a repository
            // lookup, which leaves all slots hidden.
            RewardData rewardData = rewardKey.IsNullOrEmpty() ? new RewardData() : RewardDataRepository.GetRewardData(rewardKey);
            var rewardList = rewardData.ToAvailableList();
            
            for(int i = 0; i < rewardSlotList.Count; i++)
            {
                var rewardSlot = rewardSlotList[i];
                // Slots past the reward count are hidden, so data set by an earlier SetData call
                // does not stay visible.
                if (i < rewardList.Count)
                {
                    rewardSlot.SetActive(true);
                    rewardSlot.SetData(rewardList[i]);
                }
                else
                {
                    rewardSlot.SetActive(false);
                }
            }
            
            // + icon enable
            if (rewardList.Count > 1)
            {
                plusIcon.SetActive(true);
                // The icon is moved to sibling index Count-1, which is 1 for two rewards and 2 for
                // three.
                plusIcon.SetSiblingIndex(rewardList.Count-1);
            }
            else
            {
                plusIcon.SetActive(false);
            }
        }
    }
}
