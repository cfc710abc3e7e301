/*
 * Shows the rewards of special mission chapters and works out which of them are waiting to be
 * taken. A reward popup's Show message stores the chapter, and ShowChapterRewards sends its card
 * gauge and star gauge to the UI. A gauge's reward request goes to the server, and on success the
 * stored chapter is shown again. The Has-methods answer the same question without the UI, through
 * IsAcquirable. Both paths pick a collection by its position among those of its type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.UI.SpecialMission;
using static ZenviRen.Data.DB;

namespace ZenviRen
{
    /// <summary>
    /// The special missions' chapter collections: the chapter of index i (in every difficulty)
    /// has the i-th SpecialCard collection, complete once its cards are owned, and the i-th
    /// SpecialStar collection, whose steps are the sub-missions cleared in the chapter's missions
    /// (three a mission). Each gives its reward when a step is reached.
    /// </summary>
    public partial class CollectionModule
    {
        [Injection]
        StoryHistoryModule storyHistory;

        /// <summary>
        /// The chapter whose rewards the popup shows.
        /// </summary>
        Data.SpecialMissionChapterData shownChapter;

        [Handler]
        void OnHandle(SpecialMissionRewardPopup.Show msg)
        {
            // ShowChapterRewards reads this again after each reward taken, so the popup refreshes
            // the same chapter.
            shownChapter = msg.ChapterData;
            ShowChapterRewards();
        }

        /// <summary>
        /// A gauge's reward taken from the server; the popup then shows the chapter again.
        /// </summary>
        [Handler]
        void OnHandle(SpecialMissionCollectionGauge.RequestReward msg)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            if (msg.CollectionType == CollectionType.SpecialStar)
            {
                // A star reward names the chapter as well as the collection, with its index sent
                // as text. A failure is only logged and the popup stays as it was.
                rpc.Collection.ReceiveStarRewardAsync(msg.Key, msg.ChapterIndex.ToString(),
                    result => ShowChapterRewards(),
                    error => Trace.Error("ReceiveStarRewardAsync is Failed:" + error.msg));
            }
            else
            {
                rpc.Collection.ReceiveCardRewardAsync(msg.Key,
                    result => ShowChapterRewards(),
                    error => Trace.Error("ReceiveCardRewardAsync is Failed:" + error.msg));
            }
        }

        void ShowChapterRewards()
        {
            // Nothing is shown before a chapter is chosen or while there is no user, since the
            // gauges' rows come from the user's data.
            if (shownChapter == null || serverData.User == null)
                return;
            var index = shownChapter.Index;

            // The collection at the chapter's position in the type's sequence is used. When no
            // collection is there, the card part is skipped but the star part still runs.
            var card = CollectionsOf(CollectionType.SpecialCard).ElementAtOrDefault(index);
            if (card != null)
            {
                var data = MakeScrollData(card);
                new CardRewardUI.Initailize
                {
                    Key = card.Name,
                    ChapterIndex = index,
                    CollectionCardNameList = data.CardDataList.Select(cardData => cardData.name).ToList(),
                    HaveCardNameList = data.HaveCardNameList,
                    Rewards = data.Rewards,
                    CollectionRow = serverData.User.ProgressRewardRow.ReadByKey(card.Name),
                }.Dispatch();
            }

            var star = CollectionsOf(CollectionType.SpecialStar).ElementAtOrDefault(index);
            if (star != null)
            {
                // Missions of every difficulty that share this index count here. For example, two
                // difficulties of four missions each give 8 missions, a total of 24, and a gauge
                // that fills at 24 cleared sub-missions.
                var missions = ChapterMissions(index);
                new SubMissionRewardUI.Initialize
                {
                    Key = star.Name,
                    ChapterIndex = index,
                    StageDifficulty = shownChapter.Difficulty,
                    ClearCount = missions.Sum(mission => storyHistory.GetSubQuestClearCount(mission.ID)),
                    TotalCount = missions.Count * 3,
                    Rewards = new ProgressRewardData { max = missions.Count * 3 },
                    CollectionRow = serverData.User.ProgressRewardRow.ReadByKey(star.Name),
                }.Dispatch();
            }
        }

        public bool HasNotReceivedCardReward(int chapterIndex)
        {
            var collection = CollectionsOf(CollectionType.SpecialCard).ElementAtOrDefault(chapterIndex);
            if (collection == null || serverData.User == null)
                return false;
            var data = MakeScrollData(collection);
            // Without a period there is one reward, at max. For a chapter of 5 cards, lastReward 0
            // gives next 5, so the reward is acquirable once all 5 cards are owned. After
            // lastReward 5, next is 10 and nothing waits.
            return IsAcquirable(serverData.User.ProgressRewardRow.ReadByKey(collection.Name), data.Rewards, data.HaveCardNameList.Count);
        }

        public bool HasNotReceivedStarReward(int chapterIndex)
        {
            var collection = CollectionsOf(CollectionType.SpecialStar).ElementAtOrDefault(chapterIndex);
            if (collection == null || serverData.User == null)
                return false;
            var missions = ChapterMissions(chapterIndex);
            var cleared = missions.Sum(mission => storyHistory.GetSubQuestClearCount(mission.ID));
            var rewards = new ProgressRewardData { max = missions.Count * 3 };
            // Counts the same way as the star gauge in ShowChapterRewards, so the badge and the
            // popup agree.
            return IsAcquirable(serverData.User.ProgressRewardRow.ReadByKey(collection.Name), rewards, cleared);
        }

        /// <summary>
        /// Whether a chapter of the difficulty has a reward to take.
        /// </summary>
        public bool HasNotReceivedSpecialMissionReward(StageDifficulty difficulty)
        {
            // Chapters come from the difficulty's table, but each check counts missions of all
            // difficulties with that index. Difficulties that share a chapter index therefore give
            // the same answer for that chapter.
            return SpecialMissionDataManager.GetChapterDataTable(difficulty).Values
                .Any(chapter => HasNotReceivedCardReward(chapter.Index) || HasNotReceivedStarReward(chapter.Index));
        }

        List<SpecialMissionData> ChapterMissions(int chapterIndex)
        {
            // Null entries in a chapter's mission list are dropped, so they neither add clears nor
            // add three to the total.
            return Enum.GetValues(typeof(StageDifficulty)).Cast<StageDifficulty>()
                .SelectMany(difficulty => SpecialMissionDataManager.GetChapterDataTable(difficulty).Values)
                .Where(chapter => chapter.Index == chapterIndex)
                .SelectMany(chapter => chapter.Missions)
                .Where(mission => mission != null)
                .ToList();
        }
    }
}
