/*
 * Fills one reward row for an infinity-mode stage from InfinityModeRewardData. The row switches
 * between a current look and a locked look, and shows the floor label and the stage number. It
 * then lays either the first-clear rewards or the repeat rewards into the slots found under the
 * item at Awake.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.UI.StateSelector;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;

namespace ZenviRen.UI.InfinityMode
{
    public class InfinityModeRewardItem : ScrollItem
    {
        [SceneObject("./")]
        private StateSelector_V3 selector;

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
            // Slots are gathered once from the children; SetData never creates or removes slots,
            // it only shows or hides them.
            rewardSlotList = new List<RewardSlot_V2>(GetComponentsInChildren<RewardSlot_V2>());
        }

        public override void SetData(IScrollItemData scrollData)
        {
            var data = scrollData as InfinityModeRewardData;
            SetData(data);
        }

        public void SetData(InfinityModeRewardData data)
        {
            if (data.IsCurrent)
            {
                selector.Set("Current");
            }
            else
            {
                selector.Set("Locked");
            }
            

            arenaNameText.SetTextTranslator("Text/DuelTypeName/Floor");
            arenaNumberText.text = data.StageData.Number.ToString();

            var rewardInfo = !data.IsFirstReward ? data.StageData.RepeatWinReward : data.StageData.FirstWinReward;
            // An empty reward id skips the lookup and yields an empty RewardData, so every slot is
            // hidden.
            var rewardData = rewardInfo.IsNullOrEmpty() ? new RewardData() : RewardDataRepository.GetRewardData(rewardInfo);
            var rewardList = rewardData.ToAvailableList();

            // With three slots and two rewards, slots 0 and 1 are filled and slot 2 is hidden;
            // rewards beyond the slot count are not shown.
            for (int i = 0; i < rewardSlotList.Count; i++)
            {
                var rewardSlot = rewardSlotList[i];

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

            plusIcon.SetActive(false);
        }
    }
}
