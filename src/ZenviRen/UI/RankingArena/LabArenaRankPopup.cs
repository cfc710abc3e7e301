/*
 * Shows the lab arena ranking popup with three tabs: the player's nearby ranks, the top ranks and
 * the tier rewards. Initialize stores the lists, builds a shared countdown text, picks the
 * starting tab and opens the popup. Each tab's list is filled the first time that tab is shown.
 * The top-ranks list grows when the player drags past its end: AddTop100List checks the pull
 * distance, waits for scrolling to stop, then asks LabArenaModule for more entries starting from
 * the last shown rank and merges them by rank, stopping once rank 100 is reached.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.Tab;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.RankingArena
{
    public class LabArenaRankPopup : BasePopup
    {
        /// <summary>
        /// The enum values are used as tab indices, so their order must match the tabs in TabUI.
        /// </summary>
        public enum Tab
        {
            MyRank,
            Top100,
            Reward,
        }

        [SceneObject("./")] CanvasGroup canvasGroup;
        [SceneObject("./Background")] BackgroundTrigger bgTrigger;

        [SceneObject("./TabUI")] TabUI tabUI;

        [SceneObject("./MyRankScrollRect/Text_Timer")] private Text remainTimeText1;
        [SceneObject("./Top100ScrollRect/Text_Timer")] private Text remainTimeText2;
        [SceneObject("./RewardScrollRect/Text_Timer")] private Text remainTimeText3;

        [SceneObject("./MyRankScrollRect")] MVScrollRect myRankScrollRect;
        [SceneObject("./Top100ScrollRect")] MVScrollRect top100ScrollRect;
        [SceneObject("./RewardScrollRect")] MVScrollRect rewardScrollRect;

        [SceneObject("./Button_Ok")] Button closeButton;

        List<ArenaScrollData> myRankList;
        /// <summary>
        /// Keyed by rank and sorted, so Values always come out in ascending rank order and a later
        /// page replaces entries with the same rank.
        /// </summary>
        SortedDictionary<int, ArenaScrollData> top100Ranks;

        /// <summary>
        /// Holds the pending load, so a new drag can cancel it before starting another.
        /// </summary>
        Chore AddTop100ListChore;

        string myTierName;
        /// <summary>
        /// Stays at 0 and myTierName stays null when the player is not found in myRankList.
        /// </summary>
        int myRankStartIndex = 0;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, closeButton.gameObject);
                Close();
            });

            closeButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, closeButton.gameObject);
                Close();
            });

            myRankScrollRect.Init();

            top100ScrollRect.Init();
            // Each release of a drag restarts the load check, so only the latest drag can trigger
            // a fetch.
            top100ScrollRect.onEndDrag = () =>
            {
                if (AddTop100ListChore != null)
                {
                    AddTop100ListChore.Cancel();
                }

                AddTop100ListChore = Chore.Execute(AddTop100List);
            };

            rewardScrollRect.Init();

            tabUI.onValueChange.AddListener(OnChangeTab);

            tabUI.ResetIndex();
        }

        public void Initialize(Timestamp? endTime, List<ArenaScrollData> myRankList, List<ArenaScrollData> top100RankList)
        {
            // The popup is kept invisible while tabs and texts are set up, and is shown at the end
            // of this method.
            canvasGroup.alpha = 0f;

            this.myRankList = myRankList;

            // ToDictionary throws if two entries share a rank.
            var tempTop100Rank = top100RankList.ToDictionary(x => x.Rank, x => x);
            top100Ranks = new SortedDictionary<int, ArenaScrollData>(tempTop100Rank);

            var serverData = GameSystem.FindModule<ServerDataModule>();
            // The player is matched by user name against ServerDataModule.
            var myRank = myRankList.Find(data => data.UserName == serverData.UserName);
            if(myRank != null)
            {
                myRankStartIndex = myRankList.FindIndex(data => data.UserName == serverData.UserName);
                myTierName = myRank.TierName;
            }

            if (endTime != null)
            {
                var remainTimeBuilder = new System.Text.StringBuilder();
                remainTimeBuilder.Append(LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopUI/TitleGroup/RemainTimeGroup/Text_RemainTime/Text_RemainTimeTitle/13851EF7"));
                remainTimeBuilder.Append(" :");

                int remainTimeCount = 0;
                // The time left is measured in UTC from now until endTime.
                TimeSpan span = endTime.Value.ToDateTime(Timezone.UTC) - DateTime.UtcNow;
                // Days and hours are shown whenever they are non-zero, and minutes only if fewer
                // than two units are already shown. For example, 2 days 3 hours 15 minutes shows
                // only days and hours, while 3 hours 15 minutes shows hours and minutes. If less
                // than a minute is left, only the title and " :" remain.
                if (span.Days > 0 )
                {
                    remainTimeCount++;
                    remainTimeBuilder.Append(" ");
                    remainTimeBuilder.Append(string.Format(LocalizationDataRepository.TranslateText("Text/Time/Days"), span.Days));
                }

                if (span.Hours > 0)
                {
                    remainTimeCount++;
                    remainTimeBuilder.Append(" ");
                    remainTimeBuilder.Append(string.Format(LocalizationDataRepository.TranslateText("Text/Time/Hours"), span.Hours));
                }

                if (span.Minutes > 0 && remainTimeCount < 2)
                {
                    remainTimeBuilder.Append(" ");
                    remainTimeBuilder.Append(string.Format(LocalizationDataRepository.TranslateText("Text/Time/Miniutes"), span.Minutes));
                }

                // The same countdown text goes on all three tab timers.
                remainTimeText1.text = remainTimeBuilder.ToString();
                remainTimeText2.text = remainTimeBuilder.ToString();
                remainTimeText3.text = remainTimeBuilder.ToString();
            }
            else
			{
                remainTimeText1.SetActive(false);
                remainTimeText2.SetActive(false);
                remainTimeText3.SetActive(false);
            }
           
            // Opens on Top100 when there is top-rank data and otherwise falls back to Reward.
            tabUI.SetIndex(top100RankList.Count > 0 ? (int)Tab.Top100 : (int)Tab.Reward, true);

            // Tabs without data are disabled. Reward is never disabled, because its data comes
            // from the rule repository.
            tabUI.SetInteractable((int)Tab.MyRank, myRankList.Count > 0);
            tabUI.SetInteractable((int)Tab.Top100, top100RankList.Count > 0);

            Open();

            canvasGroup.alpha = 1f;
        }

        /// <summary>
        /// Only the selected tab's scroll view stays active. Each list is filled only while it is
        /// still empty, so later visits keep the loaded data.
        /// </summary>
        void OnChangeTab(int index)
        {
            myRankScrollRect.SetActive(index == (int)Tab.MyRank);
            top100ScrollRect.SetActive(index == (int)Tab.Top100);
            rewardScrollRect.SetActive(index == (int)Tab.Reward);

            switch ((Tab)index)
            {
                case Tab.MyRank:
                    if (myRankScrollRect.GetData().Count == 0)
                        myRankScrollRect.SetData(myRankList, 0f, 0);
                    // The list is centered on the player's row only when it holds more than 8
                    // rows.
                    if(myRankScrollRect.GetData().Count > 8)
					{
                        myRankScrollRect.MoveToItem(myRankStartIndex, MVScrollRect.SnapPosition.Center, 0.5f, true);
                    }
                        
                    break;
                case Tab.Top100:
                    if (top100ScrollRect.GetData().Count == 0)
                        top100ScrollRect.SetData(top100Ranks.Values.ToList(), 0f, 0);
                    if (top100ScrollRect.GetData().Count > 0)
                        top100ScrollRect.MoveToItem(0, 0.5f);
                    break;
                case Tab.Reward:
                    if (rewardScrollRect.GetData().Count == 0)
                    {
                        var rankingArenaRewardList = new List<RankingArenaRewardData>();
                        foreach (var tierData in PVPMainRuleLaboratoryDataRepository.GetAllValues())
                        {
                            // A reward row is marked as the player's when its tier name equals the
                            // tier from myRankList.
                            rankingArenaRewardList.Add(new RankingArenaRewardData(tierData, tierData.Name == myTierName));
                        }
                        // Reversed so the rows appear in the opposite order to the repository.
                        rankingArenaRewardList.Reverse();
                        rewardScrollRect.SetData(rankingArenaRewardList, 0f, 0);
                    }
                    if(rewardScrollRect.GetData().Count > 0)
                        rewardScrollRect.MoveToItem(0, 0.5f);
                    break;
            }
        }

        IEnumerator AddTop100List()
        {
            var haveToLoad = false;
            var endPosition = top100ScrollRect.content.anchoredPosition;
            // A load is needed when the content was pulled more than 70 units past its end. For
            // example, with a content height of 1000 and a viewport of 600, y = 480 gives 1080 >
            // 1070, so a load is triggered.
            if(endPosition.y + top100ScrollRect.viewport.rect.height > top100ScrollRect.content.sizeDelta.y + 70f )
            {
                haveToLoad = true;
            }

            // The pull is measured at release, before the elastic scroll brings the list back.
            // Loading waits until scrolling stops.
            while (top100ScrollRect.velocity != Vector2.zero) { yield return null; }

            // One extra frame after movement stops before acting on the measurement.
            yield return null;
            if (!haveToLoad)
                yield break;

            // currentLastRank is the highest rank held, while startRank is the rank of the last
            // scroll item shown. The request starts from startRank.
            var currentLastRank = top100Ranks.Values.Last().Rank;
            var lastItem = top100ScrollRect.GetItemList().Last() as RankingArenaRankScrollItem;
            var startRank = lastItem.Rank;

            // No fetch happens once rank 100 or higher is already held.
            if(currentLastRank >= 100)
                yield break;

            var laboratoryModule = GameSystem.FindModule<LabArenaModule>();
            laboratoryModule.ReadTopRanking(startRank, (rankResult) =>
            {
                var scrollDataList = rankResult.result.Select(x => ArenaScrollData.CreateLabArenaScrollData(x, rankResult.userCaches[x.userId])).ToList();
                if (scrollDataList.Any())
                {
                    var lastRank = scrollDataList.Last().Rank;
                    // The page is merged only if it reaches beyond the current last rank, so a
                    // page holding nothing new leaves the list unchanged.
                    if (lastRank > currentLastRank)
                    {
                        foreach(var item in scrollDataList)
						{
                            top100Ranks.AddOrUpdate(item.Rank, item);
                        }
                        
                        top100ScrollRect.UpdateData(top100Ranks.Values.ToList());
                    }

                    // Stops any remaining scroll motion whenever the response had entries, whether
                    // or not they were merged.
                    top100ScrollRect.StopMovement();
                }
            });
        }
    }
}
