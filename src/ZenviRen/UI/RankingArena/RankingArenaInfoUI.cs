/*
 * Shows the ranking arena's top-100 leaderboard and the tier reward table as two tabs of one
 * panel. The panel is hidden in Awake and becomes visible when a Show message arrives. The Show
 * message supplies the season end time and the first page of rankers. Those rankers are kept in a
 * rank-sorted dictionary that feeds the top-100 scroll view. When a drag ends and the inertial
 * scroll reaches the bottom, a chore asks RankingArenaModule for the rankers after the last
 * visible row, merges them by rank and refreshes the list.
 */
using ZenviRen.Protocol;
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
    public partial class RankingArenaInfoUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Tab values are the indices that tabUI passes to OnChangeTab, so their order must match
        /// the tab buttons.
        /// </summary>
        public enum Tab
        {
            Top100 = 0,
            Reward
        }

        /// <summary>
        /// Message payload for Handler. A null EndTime hides the timer, and an empty Top100RankList
        /// disables the top-100 tab.
        /// </summary>
        public class Show : MessageBase
        {
            public Timestamp? EndTime;
            public List<ArenaScrollData> Top100RankList;
        }

        [SceneObject("./Text_Timer")]
        Text remainTimeText;
        [SceneObject("./TabMenuGorup")]
        global::ZenviRen.UI.Tab.TabUI tabUI;
        
        [SceneObject("./Top100ScrollRect")]
        MVScrollRect top100ScrollRect;
        /// <summary>
        /// Keyed by rank, so Values always comes out in ascending rank order and Last() is the
        /// deepest rank loaded so far.
        /// </summary>
        SortedDictionary<int, ArenaScrollData> top100Ranks;
        [SceneObject("./RewardScrollRect")]
        MVScrollRect rewardScrollRect;
        /// <summary>
        /// Keeps the running load chore so that a new drag can cancel it before starting another.
        /// </summary>
        Chore AddTop100ListChore;

        protected override void Awake()
        {
            base.Awake();

            top100ScrollRect.Init();
            // Every end of a drag restarts the bottom check, so at most one AddTop100List runs at
            // a time.
            top100ScrollRect.onEndDrag = delegate {
                if (AddTop100ListChore != null)
                {
                    AddTop100ListChore.Cancel();
                }
                AddTop100ListChore = Chore.Execute(AddTop100List);
            };
            rewardScrollRect.Init();

            tabUI.onValueChange.AddListener(OnChangeTab);
            tabUI.ResetIndex();

            // The panel stays hidden until Handler receives a Show message.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds the top-100 list from the message, registers a back action, sets the timer text
        /// and picks the starting tab.
        /// </summary>
        [Handler]
        void Handler(Show msg)
        {
            gameObject.SetActive(true);

            // ToDictionary throws if two entries share a rank, so the server list must have unique
            // ranks.
            top100Ranks = new SortedDictionary<int, ArenaScrollData>(msg.Top100RankList.ToDictionary(x => x.Rank, x => x));
            top100ScrollRect.SetData(top100Ranks.Values.ToList());

            // Push History
            new UIHistoryModule.PushHistory()
            {
                // Going back hides this panel and asks the history module to refresh, instead of
                // destroying anything.
                Name = "RankingArenaTopRank",
                NameKey = "Text/RankStanby/TopRankButton",
                OnBack = delegate {
                    gameObject.SetActive(false);
                    new UIHistoryModule.CallUpdateHistory().Dispatch();
                },
            }.Dispatch();

            if (msg.EndTime.HasValue)
            {
                // Subtracting the current UTC time from the end time converted to UTC gives a
                // TimeSpan.
                var remainTime = msg.EndTime.Value.ToDateTime(Timezone.UTC) - DateTime.UtcNow;
                // For 2 days, 5 hours and 30 minutes remaining, this shows days and hours (2, 5).
                // For 3 hours and 20 minutes remaining, it shows hours and minutes (3, 20).
                if (remainTime.Days > 0)
                {
                    remainTimeText.SetTextTranslator("Text/RemainTime/DaysAndHours", remainTime.Days, remainTime.Hours);
                }
                else
                {
                    remainTimeText.SetTextTranslator("Text/RemainTime/HoursAndMinutes", remainTime.Hours, remainTime.Minutes);
                }
            }
            else
            {
                remainTimeText.SetActive(false);
                bgTimer.SetActive(false);
            }

            // With no rankers the panel opens on the Reward tab, and the Top100 tab cannot be
            // clicked.
            tabUI.SetIndex(msg.Top100RankList.Count > 0 ? 0 : 1);
            tabUI.SetInteractable((int)Tab.Top100, msg.Top100RankList.Count > 0);
        }

        /// <summary>
        /// Only the scroll view matching the selected tab stays active.
        /// </summary>
        void OnChangeTab(int index)
        {
            top100ScrollRect.SetActive(index == (int)Tab.Top100);
            rewardScrollRect.SetActive(index == (int)Tab.Reward);

            switch ((Tab)index)
            {
                case Tab.Top100:
                    // The Top100 list is refilled on each Show, the Reward list only on the first
                    // visit to its tab. Later visits only scroll back to the first item.
                    if (top100ScrollRect.GetData().Count == 0)
                    {
                        top100ScrollRect.SetData(top100Ranks.Values.ToList());
                    }
                    if (top100ScrollRect.GetData().Count > 0)
                    {
                        top100ScrollRect.MoveToItem(0);
                    }
                    break;

                case Tab.Reward:
                    if (rewardScrollRect.GetData().Count == 0)
                    {
                        // Every reward row has IsMyTier set to false, so none is highlighted here.
                        var rewardDatas = new List<RankingArenaRewardData>();
                        foreach (var data in Data.DB.CompetitiveArenaDataRepository.GetAllValues())
                        {
                            rewardDatas.Add(new RankingArenaRewardData(data, false));
                        }
                        // The rows appear in the reverse of the repository's enumeration order.
                        rewardDatas.Reverse();
                        rewardScrollRect.SetData(rewardDatas);
                    }
                    if (rewardScrollRect.GetData().Count > 0)
                    {
                        rewardScrollRect.MoveToItem(0);
                    }
                    break;
            }
        }

        /// <summary>
        /// Waits until the inertial scroll stops, then requests more rankers if the view passed the
        /// bottom.
        /// </summary>
        IEnumerator AddTop100List()
        {
            var reachedBottom = false;

            // Runs once per frame while the list still moves. If the drag ended with zero
            // velocity, the loop body never runs and nothing is loaded.
            while (top100ScrollRect.velocity != Vector2.zero)
            {
                var showingMin = top100ScrollRect.content.anchoredPosition.y;
                // The bottom is passed when the scroll offset plus the viewport height exceeds the
                // content height. For example, 1450 + 600 > 2000.
                if (showingMin + top100ScrollRect.viewport.rect.height > top100ScrollRect.content.sizeDelta.y)
                {
                    reachedBottom = true;
                }
                yield return null;
            }

            if (reachedBottom)
            {
                // This is the highest rank already held. Loading stops once it reaches 100.
                var currentLastRank = top100Ranks.Values.Last().Rank;
                // The rank of the last row built by the scroll view is sent as the starting point
                // of the request.
                var lastItemInView = top100ScrollRect.GetItemList().Last() as RankingArenaRankScrollItem;

                var lastRank = lastItemInView.Rank;

                if (currentLastRank < 100)
                {
                    var rankModule = Melvezo.GameSystem.FindModule<RankingArenaModule>();
                    rankModule.ReadTopRanking(lastRank, delegate (RankingArena_ReadTopRanking.Ret rankResult) {
                            var list = rankResult.result.Select(x => ArenaScrollData.CreateRankingArenaScrollData(x, rankResult.userCaches[x.userId])).ToList();

                        if (list.Any())
                        {
                            var newLastRank = list.Last().Rank;
                            // The new rows are merged only if the reply reaches past the current
                            // last rank. AddOrUpdate overwrites rows whose ranks are already
                            // present.
                            if (newLastRank > currentLastRank)
                            {
                                foreach (var item in list)
                                {
                                    top100Ranks.AddOrUpdate(item.Rank, item);
                                }

                                top100ScrollRect.UpdateData(top100Ranks.Values.ToList());
                            }
                            // Any non-empty reply halts the remaining scroll momentum, whether or
                            // not rows were added.
                            top100ScrollRect.StopMovement();
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Read-only row data for one ranker, combining the ranking entry with the user's cached level
    /// and guild.
    /// </summary>
    public class ArenaScrollData : IScrollItemData
    {
        public readonly int Rank;
        public readonly string TierName;
        public readonly string UserName;
        public readonly int UserLevel;
        public readonly ZenviRen.DeckEditor.DeckType DeckType;
        public readonly EvtaRel.DeckInfo DeckInfo;
        public readonly string GuildName;
        public readonly int? GuildLevel;
        public readonly int Score;
        public readonly bool IsMyRank;
        public readonly string Icon;

        ArenaScrollData (PVPRanker data, UserCacheItem cacheItem, string icon, ZenviRen.DeckEditor.DeckType deckType)
        {
            Rank = data.rank;
            TierName = data.tier;
            UserName = data.userName;
            UserLevel = cacheItem.level;
            DeckType = deckType;
            DeckInfo = data.deck;
            GuildName = cacheItem.guildName;
            GuildLevel = cacheItem.guildLevel;
            Score = data.score;
            var serverDataModule = Melvezo.GameSystem.FindModule<ServerDataModule>();
            // The row is marked as the player's own only when ServerDataModule exists and its user
            // name equals the ranker's name.
            IsMyRank = serverDataModule != null && UserName == serverDataModule.UserName;
            Icon = icon;
        }

        /// <summary>
        /// Ranking-arena rows take their tier icon from CompetitiveArenaDataRepository and use the
        /// Default deck type.
        /// </summary>
        public static ArenaScrollData CreateRankingArenaScrollData(PVPRanker data, UserCacheItem cacheItem)
        {
            return new ArenaScrollData(data, cacheItem,
                Data.DB.CompetitiveArenaDataRepository.Find(data.tier).Icon, 
                ZenviRen.DeckEditor.DeckType.Default);
        }

        /// <summary>
        /// Laboratory rows take their icon from the laboratory rule repository and open decks as
        /// Laboratory_Arena.
        /// </summary>
        public static ArenaScrollData CreateLabArenaScrollData(PVPRanker data, UserCacheItem cacheItem)
        {
            return new ArenaScrollData(data, cacheItem, Data.DB.PVPMainRuleLaboratoryDataRepository.Find(data.tier).Icon, 
                ZenviRen.DeckEditor.DeckType.Laboratory_Arena);
        }
    }
}
