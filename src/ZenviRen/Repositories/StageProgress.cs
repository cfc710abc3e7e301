using Melvezo;
using SELRINOR.Network;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The user's progress in a story mode, from the user document's story table: the ID of the
    /// last stage finished under a story key ("story", "special", "special_hard", "infinity").
    /// </summary>
    internal static class StageProgress
    {
        /// <summary>
        /// 0 when no user is logged in, the key has no row, or the row holds no number.
        /// </summary>
        public static int GetMaxFinished(string storyKey)
        {
            var serverData = GameSystem.FindModule<ServerDataModule>();
            var story = serverData == null || serverData.User == null ? null : serverData.User.Story.ReadByKey(storyKey);
            int maxFinished;
            return story != null && int.TryParse(story.maxFinished, out maxFinished) ? maxFinished : 0;
        }

        /// <summary>
        /// How many times the event stage was cleared; 0 when no user is logged in or the stage
        /// has no row.
        /// </summary>
        public static int GetEventStageClearCount(int stageID)
        {
            var serverData = GameSystem.FindModule<ServerDataModule>();
            var row = serverData == null || serverData.User == null ? null : serverData.User.EventStage.ReadByKey(stageID.ToString());
            return row == null ? 0 : row.clearCount;
        }

        /// <summary>
        /// Stages up to the last finished one are cleared, the succeeding one is to clear, later
        /// ones are not cleared.
        /// </summary>
        public static StageState GetState(int stageID, int maxFinished, int succeedingStageID)
        {
            if (stageID <= maxFinished)
                return StageState.Cleared;
            return stageID == succeedingStageID ? StageState.ToClear : StageState.NotCleared;
        }
    }
}
