/*
 * Answers queries about a player's story progress from the server user data. Each handler turns
 * the duel type and difficulty into a story key, reads that row from the user's story table, and
 * parses a stored string field into the reply. A handler returns false when there is no user, no
 * row for the key, or text that is not an integer. Star results per stage come from a separate
 * story history table keyed by stage ID.
 */
using System.Linq;

using Melvezo;
using EvtaRel.Duel;
using ZenviRen.Protocol;
using ZenviRen.Data;
using SELRINOR.Network;

namespace ZenviRen
{
    /// <summary>
    /// 캠페인 스테이지 진행 이력
    /// </summary>
    internal class StoryHistoryModule : Module
    {
        [Injection]
        ServerDataModule serverData;

        /// <summary>
        /// 마지막 클로징 스테이지 번호
        /// </summary>
        public class GetMaxFinishedQuery : QueryBase
        {
            [QueryReply]
            public int LastID;

            public GetMaxFinishedQuery(DuelType type_, StageDifficulty difficulty_ = StageDifficulty.Normal)
            {               
                Type = type_;
                Difficulty = difficulty_;
            }
            public DuelType Type { get; set; }
            public StageDifficulty Difficulty { get; set; }
        }

        /// <summary>
        /// When parsing fails, int.TryParse still writes 0 to LastID, so the reply holds 0 together
        /// with a false result.
        /// </summary>
        [Handler]
        public bool OnQuery(GetMaxFinishedQuery msg)
        {
            if (serverData.User != null)
            {
                var stageType = StoryModeConverter.ConvertStageTypeToString(msg.Type, msg.Difficulty);
                var story = serverData.User.Story.ReadByKey(stageType);
                if (story != null)
                {
                    return int.TryParse(story.maxFinished, out msg.LastID);
                }
            }
            return false;
        }

        /// <summary>
        /// 마지막 클리어 타임스탬프
        /// </summary>
        public class GetLastPlayedQuery : QueryBase
        {
            [QueryReply]
            public int LastID;

            [QueryReply]
            public SilvervineServerEngine.Timestamp LastUpdatedTime;

            public GetLastPlayedQuery(DuelType type_, StageDifficulty difficulty_ = StageDifficulty.Normal)
            {
                Type = type_;
                Difficulty = difficulty_;
            }
            public DuelType Type { get; set; }
            public StageDifficulty Difficulty { get; set; }
        }

        [Handler]
        public bool OnQuery(GetLastPlayedQuery msg)
        {
            if (serverData.User != null)
            {
                var stageType = StoryModeConverter.ConvertStageTypeToString(msg.Type, msg.Difficulty);
                var story = serverData.User.Story.ReadByKey(stageType);
                if (story != null)
                {
                    // The time is filled in before the ID is parsed, so it is set even when the
                    // handler returns false. A missing timestamp becomes the default value.
                    msg.LastUpdatedTime = story.lastUpdateTime ?? default(SilvervineServerEngine.Timestamp);
                    return int.TryParse(story.lastPlayed, out msg.LastID);
                }
            }
            return false;
        }

        /// <summary>
        /// 마지막 클로징 스테이지 번호
        /// </summary>
        public class GetLifetimeMaxFinishedQuery : QueryBase
        {
            [QueryReply]
            public int LastID;

            public GetLifetimeMaxFinishedQuery(DuelType type_, StageDifficulty difficulty_ = StageDifficulty.Normal)
            {
                Type = type_;
                Difficulty = difficulty_;
            }
            public DuelType Type { get; set; }
            public StageDifficulty Difficulty { get; set; }
        }

        [Handler]
        public bool OnQuery(GetLifetimeMaxFinishedQuery msg)
        {
            if (serverData.User != null)
            {
                var stageType = StoryModeConverter.ConvertStageTypeToString(msg.Type, msg.Difficulty);
                var story = serverData.User.Story.ReadByKey(stageType);
                if (story != null)
                {
                    return int.TryParse(story.lifetimeMaxFinished, out msg.LastID);
                }
            }
            return false;
        }

        /// <summary>
        /// Needs a loaded user, because User is dereferenced directly. A stage with no history row
        /// yields a fresh StoryHistoryRow rather than null.
        /// </summary>
        public StoryHistoryRow GetSubQuestInfo(int stageID)
        { 
            return serverData.User.StoryHistory.ReadByKey(stageID.ToString()) ?? new StoryHistoryRow();
        }

        public int GetSubQuestClearCount(int stageID)
        {
            StoryHistoryRow row = GetSubQuestInfo(stageID);
            // Counts the true flags among star1 to star3, so the result is 0 to 3.
            bool[] star = { row.star1, row.star2, row.star3 };
            int count = star.Count(x => x);
            return count;
        }

        /// <summary>
        /// Takes the story key string directly and returns the raw maxFinished text, or null when
        /// there is no user or no row.
        /// </summary>
        public string GetMaxFinished(string stageType)
        {
            if (serverData.User != null)
            {
                var story = serverData.User.Story.ReadByKey(stageType);
                if (story != null)
                {
                    return story.maxFinished;
                }
            }
            return null;
        }
    }
}
