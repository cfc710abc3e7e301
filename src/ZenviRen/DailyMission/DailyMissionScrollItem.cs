/*
 * One row of the daily-mission scroll list. SetData stores the mission, and UpdateData fills
 * title, objective text, percent, count, status and reward icons from database lookups. OnEnable
 * repeats the update, so a row made active again shows its current item. The reward button sends
 * OpenMissionRewards for a mission not yet rewarded, and the move button sends
 * MoveToMissionObjective. DailyMissionController handles both messages.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.UI;
using ZenviRen.UI.StateSelector;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Protocol;
using SELRINOR.Network;
using ZenviRen.Localization;

namespace ZenviRen.DailyMission
{
    public partial class DailyMissionScrollItem : ScrollItem
    {
        [SceneObject("./")]
        StatusSelector statusSelector;

        [SceneObject("./Title")]
        Text titleText;

        [SceneObject("./MissionText")]
        Text contentText;

        [SceneObject("./Number")]
        Text stateText;

        [SceneObject("./PercentText")]
        Text percentText;

        [SceneObject("./MoveButton")]
        Button moveButton;

        [SceneObject("./RewardButton")]
        Button rewardButton;

        [SceneObject("./RewardsGroup")]
        Transform rewardsGroup;

        public Data.DailyMissionItem Item { get; private set; }
        protected override void Awake()
        {
            base.Awake();
            rewardButton.onClick.AddListener(OnClickRewardButton);
            moveButton.onClick.AddListener(OnClickMoveButton);
        }
        protected override void OnEnable()
        {
            UpdateData();
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // Data of another type yields null, and UpdateData then does nothing.
            Item = scrollData as DailyMissionItem;
            UpdateData();
        }
        void UpdateData()
        {
            if (Item == null)
            {
                return;
            }

            // Without reward data the row keeps its previous texts and icons.
            var rewardData = DB.RewardDataRepository.GetRewardData(Item.Data.RewardName);
            if (rewardData == null)
            {
                return;
            }

            titleText.SetTextTranslator(Item.Data.TitleKey);

            string objectiveDescKey = DB.MissionObjectiveDataRepository.GetObjectiveDescKey(Item.Data.ObjectiveType);
            string objectiveTarget = DB.MissionTargetDataRepository.GetTargetDesc(Item.Data.ObjectiveType, Item.Data.ObjectiveTarget);
            string objectiveCondition = DB.MissionTargetDataRepository.GetConditionDesc(Item.Data.ObjectiveType, Item.Data.ObjectiveCondition);
            contentText.SetTextTranslator(objectiveDescKey, Item.Data.ObjectiveCount, objectiveTarget, objectiveCondition);

            // The move button is shown only for missions with a target state.
            moveButton.gameObject.SetActive( Item.Data.MoveTo != MVStateModule.State.None);

            // Float division, then truncation, capped at 100: 3 of 7 gives 42, while 9 of 5 gives
            // 180 and shows 100%.
            int progressRate = (int)( ( (float)Item.CurrentCount / Item.Data.ObjectiveCount) * 100f);

            progressRate = Mathf.Min(progressRate, 100);
            percentText.CheckDefaultFont().text = $"{progressRate}%";

            SetRewards(rewardData, !Item.IsDone);

            // After or Before is set first, then Disable overrides it for a rewarded mission; the
            // count text is written only before the goal.
            if (Item.CurrentCount >= Item.Data.ObjectiveCount)
            {
                statusSelector.Set("After");
            }
            else
            {
                statusSelector.Set("Before");
                stateText.CheckDefaultFont().text = $"{Item.CurrentCount}/{Item.Data.ObjectiveCount}";
            }

            if (Item.IsDone)
            {
                statusSelector.Set("Disable");
            }
        }

        /// <summary>
        /// Rebuilds the reward icons from scratch, one per positive amount, greyed once the mission
        /// has been rewarded.
        /// </summary>
        void SetRewards(Data.RewardData data, bool enable)
        {
            rewardsGroup.ClearChildren();

            SetReward("Gold", data.RewardGold, enable);
            SetReward("Gem", data.RewardGem, enable);
            SetReward("Exp", data.RewardExp, enable);
            SetReward("InstantCompleteTicket", data.RewardInstantCompleteTicket, enable);
            SetReward(data.MoneyType, data.RewardPoint, enable);
            // Card and random-box rewards share the Card icon and use the first basic reward
            // count.
            if (data.BasicRewardType1 == "Card" || data.BasicRewardType1 == "RandomBox")
            {
                SetReward("Card", data.BasicRewardCount1, enable);
            }

            // A leader reward shows only if the player does not own that leader yet; then the
            // title switches to the _Leader key when that localization exists.
            if (data.BasicRewardType1 == "Leader")
            {
                var user = GameSystem.FindModule<ServerDataModule>().User;
                List<string> myLeaderList = user.Leader.ReadAll().Select(leader => leader.leaderName.RawValue).ToList();
                if (myLeaderList.Contains(data.BasicRewardName1) == false)
                {
                    var titleString = Item.Data.TitleKey + "_Leader";
                    if (DB.LocalizationDataRepository.Contains(titleString))
                    {
                        titleText.SetTextTranslator(titleString);
                    }
                    SetReward("Leader", data.BasicRewardCount1, enable);
                }
            }
        }

        void SetReward(string state, int count, bool enable)
        {
            // Zero or negative amounts add no icon.
            if (count <= 0)
            {
                return;
            }

            var reward = Instantiate(rewardsItemPrefab.gameObject, rewardsGroup);

            reward.transform.SetAsLastSibling();
            reward.SetActive(true);
            // The reward kind string picks which icon state the instance shows.
            reward.GetComponent<StateSelector_V3>().Set(state);
            var Texts = reward.GetComponentsInChildren<Text>();
            foreach (var text in Texts)
            {
                // Every text inside the icon gets the amount.
                text.CheckDefaultFont().text = count.ToString();
            }
            // Disabled rewards get a grayscale effect and a dark text color; only the first Text
            // child is recoloured.
            reward.GetComponentInChildren<UIEffect>().UseGrayscale = !enable;
            reward.GetComponentInChildren<Text>().color = enable ? UnityEngine.Color.white : ColorEx.FromARGB("FF545E65");
        }

        void OnClickRewardButton()
        {
            SoundModule.PlayUISound(UISound.Click, rewardButton.gameObject);
            // The sound plays on every tap; the message goes out only for a bound mission not yet
            // rewarded.
            if (Item != null && Item.IsDone == false)
            {
                new OpenMissionRewards() { Name = Item.Data.Name }.Dispatch();
            }
        }

        void OnClickMoveButton()
        {
            new MoveToMissionObjective() { Name = Item.Data.Name }.Dispatch();
            SoundModule.PlayUISound(UISound.Click, moveButton.gameObject);
        }
    }
}
