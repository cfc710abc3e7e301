/*
 * Arena ranking window that stays hidden until an Initialize message arrives, then shows the
 * player's own rank, tier and score, a countdown to the season end, and three tabbed lists. The
 * handler stores the lists and picks the opening tab. OnChangeTab fills each scroll rect the first
 * time its tab is shown. Ending a drag on the Top 100 list starts a coroutine that waits for
 * scrolling to stop. If the list was pulled past its bottom, it then asks RankingArenaModule for
 * more rows and merges them, keyed by rank, until rank 100.
 */
using System.Collections;
using System.Collections.Generic;
using ZenviRen.UI.StateSelector;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using SilvervineServerEngine;
using SELRINOR.Network;
using System;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.UI.Tab;

namespace ZenviRen.UI.RankingArena
{
    public partial class RankingArenaUI: MVUIPartBehaviour
    {
        /// <summary>
        /// OnChangeTab compares indices with 0, 1 and 2 directly, so this order must match both the
        /// TabUI tabs and those literals.
        /// </summary>
        public enum Tab
        {
            MyRank,
            Top100,
            Reward
        }
        
        /// <summary> 필요한 데이터를 채워서 보내주어야한다. </summary>
        public class Initialize : MessageBase
        {
            /// <summary>
            /// Handler calls Count on both lists and ToDictionary on Top100RankList, so neither may
            /// be null.
            /// </summary>
            public int MyScore;
            public Timestamp EndTime;
            public List<ArenaScrollData> MyRankList;
            public List<ArenaScrollData> Top100RankList;
        }

        [SceneObject("./TabUI")] private TabUI tabUI;
        [SceneObject("./MyRankScrollRect")] private MVScrollRect myRankScrollRect;
        [SceneObject("./Top100ScrollRect")] private MVScrollRect top100ScrollRect;
        [SceneObject("./RewardScrollRect")] private MVScrollRect rewardScrollRect;
        [SceneObject("./Text_RemainTime")] private Text remainTimeText;        
        [SceneObject("./Text_RankNumber")] private Text rankText;
        [SceneObject("./TierIcon")] private StateSelector_V3 tierSelector;
        [SceneObject("./Text_Tier")] private Text tierText;
        [SceneObject("./Text_Score")] private Text scoreText;

        private string myTierName;
        /// <summary>
        /// Index of the local player's row in myRankList; the My Rank tab centres on it.
        /// </summary>
        private int myRankStartIndex;

        private List<ArenaScrollData> myRankList;
        /// <summary>
        /// Keyed by rank, so Values come out in ascending rank order and Last() is the deepest rank
        /// loaded.
        /// </summary>
        private SortedDictionary<int, ArenaScrollData> top100Ranks;

        private DateTime resetTime;
        private Chore remainTimeChore;

        /// <summary>
        /// Only one load runs at a time: each end-drag cancels the pending one before starting
        /// another.
        /// </summary>
        private Chore AddTop100ListChore;
        protected override void Awake()
        {
            base.Awake();
            
            myRankScrollRect.Init();
            top100ScrollRect.Init();
            top100ScrollRect.onEndDrag = () =>
            {
                if(AddTop100ListChore != null)
                    AddTop100ListChore.Cancel();
                AddTop100ListChore = Chore.Execute(AddTop100List);
            };
            rewardScrollRect.Init();

            tabUI.onValueChange.AddListener(OnChangeTab);
            tabUI.ResetIndex();

            // Hidden until the Initialize handler activates it.
            gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Both coroutines touch this UI, so they are stopped when it is destroyed.
            remainTimeChore?.Cancel();
            AddTop100ListChore?.Cancel();
        }

        [Handler]
        private void Handler(Initialize msg)
        {
            gameObject.SetActive(true);
            
            myRankList = msg.MyRankList;
            
            // ToDictionary throws if two entries share a rank.
            var top100RankDictionary = msg.Top100RankList.ToDictionary(x => x.Rank, x => x);
            top100Ranks = new SortedDictionary<int, ArenaScrollData>(top100RankDictionary);

            var serverData = GameSystem.FindModule<ServerDataModule>();
            var myData = msg.MyRankList.Find(data => data.UserName == serverData.UserName);

            if (myData != null)
            {
                // Same predicate as the Find above, so this is the index of myData, the first row
                // with the player's name.
                myRankStartIndex = msg.MyRankList.FindIndex(data => data.UserName == serverData.UserName);
                myTierName = myData.TierName;
                var myTierData = CompetitiveArenaDataRepository.Find(myData.TierName);
                rankText.text = myData.Rank.ToString();
                tierSelector.Set(myTierData.Icon);
                tierText.text = myTierData.DisplayName;
                scoreText.text = msg.MyScore.ToString();
                recordGroup.SetActive(true);
                noRecord.SetActive(false);
            }
            else
            {
                recordGroup.SetActive(false);
                noRecord.SetActive(true);
            }
            
            resetTime = msg.EndTime.ToDateTime(Timezone.UTC);
            remainTimeChore = Chore.Execute(RemainTimeChore);
            
            // Opens on My Rank when it has rows, otherwise on Reward.
            tabUI.SetIndex(msg.MyRankList.Count > 0 ? (int)Tab.MyRank : (int)Tab.Reward, true);
            
            // The My Rank and Top 100 tabs are disabled when their list is empty; Reward stays
            // usable.
            tabUI.SetInteractable((int)Tab.MyRank, msg.MyRankList.Count > 0);
            tabUI.SetInteractable((int)Tab.Top100, msg.Top100RankList.Count > 0);
        }

        private void OnChangeTab(int index)
        {
            myRankScrollRect.SetActive(index == 0);
            top100ScrollRect.SetActive(index == 1);
            rewardScrollRect.SetActive(index == 2);

            switch ((Tab)index)
            {
                case Tab.MyRank:
                    // A rect is filled only while empty, so the data set on the first visit stays
                    // for later visits.
                    if (myRankScrollRect.GetData().Count == 0)
                        myRankScrollRect.SetData(myRankList);

                    // Centres on the player's row over 0.5 s, but only when the list has more than
                    // seven rows.
                    if (myRankScrollRect.GetData().Count > 7)
                        myRankScrollRect.MoveToItem(myRankStartIndex, MVScrollRect.SnapPosition.Center, 0.5f, true);
                    
                    break;
                
                case Tab.Top100:
                    if (top100ScrollRect.GetData().Count == 0)
                        top100ScrollRect.SetData(top100Ranks.Values.ToList());
                    
                    if (top100ScrollRect.GetData().Count > 0)
                        top100ScrollRect.MoveToItem(0, MVScrollRect.SnapPosition.Front, 0.5f, true);

                    break;
                
                case Tab.Reward:
                    if (rewardScrollRect.GetData().Count == 0)
                    {
                        var rewardList = new List<RankingArenaRewardData>();
                        // Each arena tier becomes a reward row, flagged when its Name equals the
                        // player's tier name.
                        foreach (var arenaData in CompetitiveArenaDataRepository.GetAllValues())
                        {
                            rewardList.Add(new RankingArenaRewardData(arenaData, arenaData.Name == myTierName));
                        }

                        // Shows tiers in reverse repository order; for example, a repository order
                        // of A, B, C is shown as C, B, A.
                        rewardList.Reverse();
                        
                        rewardScrollRect.SetData(rewardList);
                    }

                    if (rewardScrollRect.GetData().Count > 0)
                    {
                        rewardScrollRect.MoveToItem(0, MVScrollRect.SnapPosition.Front, 0.5f, true);
                    }

                    break;
            }
        }

        private IEnumerator RemainTimeChore()
        {
            while (resetTime > DateTime.UtcNow)
            {
                var remains = resetTime - DateTime.UtcNow;
                // Whole seconds drop the fraction from TimeSpan.ToString; e.g. 1.02:03:04.567
                // becomes "1.02:03:04", then "1:02:03:04" after the replace.
                remains = TimeSpan.FromSeconds(Math.Floor(remains.TotalSeconds));
                remainTimeText.CheckDefaultFont().text = remains.ToString().Replace('.', ':');
                yield return WaitFor.Seconds(1);
            }
        }

        private IEnumerator AddTop100List()
        {
            var isMaxPosition = false;

            // Waits for the inertia to end, noting whether the content bottom ever passed the
            // viewport bottom. For example, with content 1000 and viewport 400, y = 650 gives 1050
            // > 1000.
            while (top100ScrollRect.velocity != Vector2.zero)
            {
                if (top100ScrollRect.content.anchoredPosition.y + top100ScrollRect.viewport.rect.height > top100ScrollRect.content.sizeDelta.y)
                    isMaxPosition = true;
                yield return null;
            }

            if (isMaxPosition == false)
                yield break;
            
            if (top100Ranks == null)
                yield break;

            // The highest rank held comes from the dictionary, while the value passed to
            // ReadTopRanking comes from the last item in the scroll rect.
            var currentLastRank = top100Ranks.Values.Last().Rank;
            var lastItem = top100ScrollRect.GetItemList().Last() as RankingArenaRankScrollItem;
            var nextRank = lastItem.Rank;

            // No more requests once rank 100 is loaded.
            if (currentLastRank >= 100)
                yield break;
                
            var rankingDataModule = GameSystem.FindModule<RankingArenaModule>();
            rankingDataModule.ReadTopRanking(nextRank,rankResult =>
            {
                // Pairs each result with its user cache entry by userId; the indexer throws if an
                // entry is missing.
                var rankList = rankResult.result.Select(x => ArenaScrollData.CreateRankingArenaScrollData(x, rankResult.userCaches[x.userId])).ToList();

                if (rankList.Any())
                {
                    var lastRank = rankList.Last().Rank;

                    // Merges only when the batch reaches past the current last rank. AddOrUpdate
                    // keys by rank, so overlapping rows replace existing ones rather than
                    // duplicating them.
                    if (lastRank > currentLastRank)
                    {
                        foreach (var data in rankList)
                        {
                            top100Ranks.AddOrUpdate(data.Rank, data);
                        }

                        top100ScrollRect.UpdateData(top100Ranks.Values.ToList());
                    }

                    // Any non-empty reply halts the scroll, whether or not new rows were added.
                    top100ScrollRect.StopMovement();
                }
            });
        }
    }
}
