/*
 * Shows the card collection book with three tabs: team cards, minions and season cards. Changing
 * tabs dispatches ChangeTab, and the Update handlers that answer fill the scroll list, the
 * owned/total count, the sort label and each tab's new-reward mark. For the minion tab it also
 * lays out a reward gauge: a row of repeatable rewards, one per period, then a final reward, each
 * marked Received, Current or Locked from the user's progress row. The sort button opens a modal
 * sort list through ModalModule. Tab changes after the first are pushed to MVStateModule history,
 * and going back replays them through ChangeTabUI.
 */
namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    using ZenviRen.Localization;
    using ZenviRen.Protocol;
    using ZenviRen.ReddotIndicator;
    using ZenviRen.UI.Tab;
    using Melvezo;
    using SELRINOR.Network;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class CardBookUI : MVUIPartBehaviour
    {
        public class Initialize : MessageBase
        {
            public bool HasNotReceivedTeamReward;
            public bool HasNotReceivedMinionReward;
            public bool HasNotReceivedSeasonReward;
        }

        public class ChangeTab : MessageBase
        {
            public CollectionType Type;
        }

        class ChangeTabUI : MessageBase
        {
            public int Index;
        }

        public class UpdateCollections : MessageBase
        {
            public SortType SortType;
            public List<CollectionsScrollData> DataList;
            public bool HasNotReceivedTeamReward;
            public bool HasNotReceivedMinionReward;
            public bool HasNotReceivedSeasonReward;
        }

        public class UpdateMinionCollections : MessageBase
        {
            public SortType SortType;
            public List<CollectionsScrollData> DataList;
            public bool HasNotReceivedTeamReward;
            public bool HasNotReceivedMinionReward;
            public bool HasNotReceivedSeasonReward;
            public MinionRewardData MinionRewardData;
        }

        public class MinionRewardData
        {
            public string Name;
            public ProgressRewardData Rewards;
            public List<string> HaveCardNameList;
            public string RewardImage;
        }

        [SceneObject("./SortingGroup/CardNumberText")]
        private Text CardCountText;

        [SceneObject("./SortPopupPos")]
        private Transform sortPopupPos;

        [SceneObject("./SortButton")]
        private Button sortButton;

        [SceneObject("./SortButton/Text")]
        private Text sortButtonText;

        [SceneObject("./TabUI/MenuTab")]
        private TabUI tabUI;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;

        [SceneObject("./CardPointUI")]
        private CardPointUI cardPointUI;

        /// <summary>
        /// The team tab's description, the season tab's sort controls and the minion tab's reward
        /// gauge.
        /// </summary>
        [SerializeField] private GameObject description;
        [SerializeField] private GameObject sortingGroup;
        [SerializeField] private GameObject gaugeGroup;

        [Injection]
        private ServerDataModule serverData;

        /// <summary>
        /// Rebuilt from the gauge group's CollectionRewardItem children on every
        /// UpdateMinionRewards; index order follows the hierarchy, and the final reward takes the
        /// slot right after the repeat rewards.
        /// </summary>
        private List<CollectionRewardItem> rewardList;
        /// <summary>
        /// Kept from the last UpdateMinionCollections so that a later Minion scroll-item update can
        /// redraw the gauge; nothing in this class clears it.
        /// </summary>
        private MinionRewardData minionRewardData;
        /// <summary>
        /// Stays false until the first tab change has run, so the opening tab selection is not put
        /// in history.
        /// </summary>
        private bool isTabInited;

        /// <summary>
        /// Split evenly among the visible reward items at the end of UpdateMinionRewards.
        /// </summary>
        private readonly int TOTAL_GAUGE_WIDTH = 600;
        /// <summary>
        /// Maps each collection to its toggle index in tabUI; the literal cases in OnChangeTab must
        /// agree with these numbers.
        /// </summary>
        private readonly Dictionary<CollectionType, int> tabIndex = new Dictionary<CollectionType, int>();
        private SortType sortType = SortType.Rarity;

        protected override void Awake()
        {
            base.Awake();

            this.sortButton.onClick.AddListener(this.OpenSortPopup);
            this.tabUI.onValueChange.AddListener(this.OnValueChangeTab);

            var cardPointConfig = FeatureMatrix.Get("CardPoint");

            // The card point panel is shown only when the feature matrix reports the CardPoint
            // feature as Enable.
            cardPointUI.SetActive(cardPointConfig == FeatureOption.Enable);

            this.tabIndex.Add(CollectionType.TeamCard, 0);
            this.tabIndex.Add(CollectionType.Minion, 1);
            this.tabIndex.Add(CollectionType.SeasonCard, 2);

            this.scrollRect.Init();
        }

        [Handler]
        private void Handler(Initialize msg)
        {
            // The tab is selected before the marks are set, since UpdateIndicatorStatus turns off
            // the mark of whichever tab toggle is on.
            this.tabUI.SetIndex(this.tabIndex[CollectionType.TeamCard], true);
            this.UpdateIndicatorStatus(msg.HasNotReceivedTeamReward, msg.HasNotReceivedMinionReward, msg.HasNotReceivedSeasonReward);
        }

        [Handler]
        private void Handler(UpdateCollections msg)
        {
            this.sortType = msg.SortType;
            this.scrollRect.SetData(msg.DataList);

            // Owned over total across all groups. For example, groups of 10 and 30 cards with 4
            // and 8 owned show "12/40".
            int totalCount = 0;
            foreach (var dataItems in msg.DataList)
            {
                totalCount += dataItems.CardDataList.Count;
            }

            int haveCount = 0;
            foreach (var dataItems in msg.DataList)
            {
                haveCount += dataItems.HaveCardNameList.Count;
            }

            this.CardCountText.CheckDefaultFont().text = string.Format("{0}/{1}", haveCount, totalCount);
            this.sortButtonText.CheckDefaultFont().text = CardListHelper.GetSortText(this.sortType);

            this.UpdateIndicatorStatus(msg.HasNotReceivedTeamReward, msg.HasNotReceivedMinionReward, msg.HasNotReceivedSeasonReward);
        }

        [Handler]
        private void Handler(UpdateMinionCollections msg)
        {
            this.sortType = msg.SortType;
            // Stored before anything else so that UpdateMinionRewards at the end, and later item
            // updates, draw from this data.
            this.minionRewardData = msg.MinionRewardData;
            this.scrollRect.SetData(msg.DataList);

            int directionCount = 0;
            foreach (var data in msg.DataList)
            {
                directionCount += data.CardDataList.Count;
            }

            int haveCount = 0;
            foreach (var data in msg.DataList)
            {
                haveCount += data.HaveCardNameList.Count;
            }

            this.CardCountText.CheckDefaultFont().text = $"{haveCount}/{directionCount}";
            this.sortButtonText.CheckDefaultFont().text = CardListHelper.GetSortText(this.sortType);

            this.UpdateIndicatorStatus(msg.HasNotReceivedTeamReward, msg.HasNotReceivedMinionReward, msg.HasNotReceivedSeasonReward);

            this.UpdateMinionRewards();
        }

        [Handler]
        private void OnHandler(CollectionsScrollItem.UpdateScrollItem msg)
        {
            // Only minion items feed the gauge, so updates for other items are ignored here.
            if (msg.Name == "Minion")
            {
                this.UpdateMinionRewards();
            }
        }

        [Handler]
        private void OnHandler(ChangeTabUI msg)
        {
            // Reached when a history entry replays a tab. OnChangeTab is called directly instead
            // of through OnValueChangeTab, which is the method that adds history entries.
            this.tabUI.SetIndex(msg.Index, false);
            this.OnChangeTab(msg.Index);
        }

        private void OnChangeTab(int index)
        {
            // Each case shows the group that belongs to its tab, hides the others and requests
            // that collection through ChangeTab. The minion gauge stays hidden here until
            // UpdateMinionRewards shows it once data arrives.
            switch (index)
            {
                // 팀 카드
                case 0:
                    this.description.SetActive(true);
                    this.sortingGroup.SetActive(false);
                    this.gaugeGroup.SetActive(false);

                    {
                        var changeTab = new ChangeTab();
                        changeTab.Type = CollectionType.TeamCard;
                        changeTab.Dispatch();
                    }
                    break;

                // 미니언
                case 1:
                    this.description.SetActive(false);
                    this.sortingGroup.SetActive(false);
                    this.gaugeGroup.SetActive(false);

                    {
                        var changeTab = new ChangeTab();
                        changeTab.Type = CollectionType.Minion;
                        changeTab.Dispatch();
                    }
                    break;

                // 시즌 카드
                case 2:
                    this.description.SetActive(false);
                    this.sortingGroup.SetActive(true);
                    this.gaugeGroup.SetActive(false);

                    {
                        var changeTab = new ChangeTab();
                        changeTab.Type = CollectionType.SeasonCard;
                        changeTab.Dispatch();
                    }
                    break;
            }
        }

        private void UpdateIndicatorStatus(bool team, bool minion, bool season)
        {
            var teamToggle = this.tabUI.GetToggleByIndex(this.tabIndex[CollectionType.TeamCard]);
            var minionToggle = this.tabUI.GetToggleByIndex(this.tabIndex[CollectionType.Minion]);
            var seasonToggle = this.tabUI.GetToggleByIndex(this.tabIndex[CollectionType.SeasonCard]);

            // A mark is on only when rewards are waiting and that tab's toggle is not the selected
            // one.
            string teamMark = team && !teamToggle.isOn ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF;
            string minionMark = minion && !minionToggle.isOn ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF;
            string seasonMark = season && !seasonToggle.isOn ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF;

            teamToggle.GetComponent<StatusSelector>().Set(teamMark);
            minionToggle.GetComponent<StatusSelector>().Set(minionMark);
            seasonToggle.GetComponent<StatusSelector>().Set(seasonMark);
        }

        private void UpdateMinionRewards()
        {
            // Nothing can be drawn until an UpdateMinionCollections has arrived.
            if (this.minionRewardData == null)
            {
                return;
            }

            var rewards = this.minionRewardData.Rewards;

            // The gauge takes the place of the sort controls.
            this.sortingGroup.SetActive(false);
            this.gaugeGroup.SetActive(true);

            this.rewardList = new List<CollectionRewardItem>(this.gaugeGroup.GetComponentsInChildren<CollectionRewardItem>());

            int max = rewards.max;
            // With no period the whole max is one step, so periodRewardCount becomes 1 and then 0
            // after the decrement below, and only the final reward is shown. A zero period throws
            // at the division.
            int period = rewards.period ?? rewards.max;
            int periodRewardCount = max / period;
            int current = this.minionRewardData.HaveCardNameList.Count;

            // Keeps the final reward's slot inside rewardList. For example, max 50, period 10 and
            // 3 items cuts 5 to 2, and the decrement then leaves 1: one repeat reward at 10 and
            // the final at 50.
            if (periodRewardCount > rewardList.Count || (periodRewardCount == rewardList.Count && max % period != 0))
            {
                periodRewardCount = rewardList.Count - 1;
            }

            // When max is a multiple of period, the last step is the final reward itself, so it
            // leaves the repeat row. Max 50, period 10 and 6 items give repeats at 10, 20, 30 and
            // 40 and the final at 50. With max 45 no step is dropped: repeats at 10 to 40 and the
            // final at 45.
            if (max % period == 0)
            {
                periodRewardCount--;
            }

            foreach (var reward in rewardList)
            {
                reward.SetActive(false);
            }

            // 반복가능 보상
            var progRow = this.serverData.User.ProgressRewardRow.ReadByKey(this.minionRewardData.Name);

            bool isFound = false;

            // Item i covers amount (i+1)*period, and its progress counts cards past i*period, so
            // it can exceed 1. With a progress row, steps below lastReward + period are Received,
            // and the first later step with full progress is Current. For example, period 10,
            // lastReward 20 and 35 cards give: 10 and 20 Received, 30 Current (progress 1.5), 40
            // Locked. Without a row, only the first step can be Current.
            for (int i = 0; i < periodRewardCount; i++)
            {
                var amount = (i + 1) * period;
                var have = Mathf.Max(current - (i * period), 0);
                var progress = (float)have / period;

                var type = CollectionRewardItem.RewardState.Locked;
                if (progRow != null)
                {
                    var next = progRow.lastReward + period;
                    if (amount < next)
                    {
                        type = CollectionRewardItem.RewardState.Received;
                    }
                    else if (amount >= next && progress >= 1 && !isFound)
                    {
                        type = CollectionRewardItem.RewardState.Current;

                        isFound = true;
                    }
                }
                else
                {
                    if (i == 0 && progress >= 1 && !isFound)
                    {
                        type = CollectionRewardItem.RewardState.Current;
                        isFound = true;
                    }
                }

                this.rewardList[i].SetActive(true);

                var rewardData = RewardDataRepository.GetRewardData($"{this.minionRewardData.Name}_Repeat");

                this.rewardList[i].SetData(this.minionRewardData.Name, rewardData, amount, progress, type, this.minionRewardData.RewardImage);
            }

            // 최종 보상
            int finalMaxCount = this.minionRewardData.Rewards.max;
            // The final item measures cards past the last repeat step against the span that
            // remains. Max 50, period 10, four repeats and 47 cards give 7/10; with max 45 the
            // span is 5.
            int finalCurrentCount = Mathf.Max(current - (periodRewardCount * period), 0);
            float finalProgress = finalCurrentCount / ((float)this.minionRewardData.Rewards.max - (periodRewardCount * period));

            var finalRewardState = CollectionRewardItem.RewardState.Locked;

            var vc = GameSystem.FindModule<CollectionModule>();

            // Without a progress row the final reward stays Locked. It is Received once lastReward
            // has reached max and CollectionModule.IsAcquirable returns false. Otherwise it is
            // Current when its progress is full and no repeat step was already Current.
            if (progRow != null)
            {
                var received = progRow.lastReward >= this.minionRewardData.Rewards.max;
                var acquirable = received && !vc.IsAcquirable(progRow, this.minionRewardData.Rewards, current);

                if (acquirable)
                {
                    finalRewardState = CollectionRewardItem.RewardState.Received;
                }
                else if (finalMaxCount >= this.minionRewardData.Rewards.max && finalProgress >= 1 && !isFound)
                {
                    finalRewardState = CollectionRewardItem.RewardState.Current;
                }
            }

            this.rewardList[periodRewardCount].SetActive(true);
            var completeData = RewardDataRepository.GetRewardData($"{this.minionRewardData.Name}_Complete");
            this.rewardList[periodRewardCount].SetData(this.minionRewardData.Name, completeData, finalMaxCount, finalProgress, finalRewardState, this.minionRewardData.RewardImage);

            // Five visible items give 600 / 5 + 5 = 125; every item in the list gets this width,
            // hidden ones included.
            float maxWidth = (float)TOTAL_GAUGE_WIDTH / (periodRewardCount + 1) + 5;

            for (int i = 0; i < this.rewardList.Count; i++)
            {
                this.rewardList[i].SetGaugeMaxWidth(maxWidth);
            }
        }

        private void OpenSortPopup()
        {
            ZenviRen.Sound.SoundModule.PlayUISound(
                ZenviRen.Sound.UISound.Click,
                this.sortButton.gameObject);

            // The modal lists every sort except None, Level, Star and Upradeable.
            var sortTypeList = Enum.GetValues(typeof(SortType)).Cast<SortType>().ToList();

            sortTypeList.Remove(SortType.None);
            sortTypeList.Remove(SortType.Level);
            sortTypeList.Remove(SortType.Star);
            sortTypeList.Remove(SortType.Upradeable);

            var evt = new UI.Modal.ModalModule.OpenCardSortPopup();
            evt.Current = this.sortType;
            evt.List = sortTypeList;
            evt.Position = this.sortPopupPos.position;

            evt.Dispatch();
        }

        private void OnValueChangeTab(int index)
        {
            this.OnChangeTab(index);

            // After the first change, each change pushes a "Tab" history entry whose action
            // re-selects this index through ChangeTabUI.
            if (this.isTabInited)
            {
                new MVStateModule.AddHistory()
                {
                    Name = "Tab",
                    Action = () =>
                    {
                        var evt = new ChangeTabUI();
                        evt.Index = index;
                        evt.Dispatch();
                    },
                }.Dispatch();
            }

            this.isTabInited = true;
        }
    }
}
