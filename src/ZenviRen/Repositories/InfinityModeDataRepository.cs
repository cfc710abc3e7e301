using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The floors of infinity mode by stage ID and its chapters by number. A run climbs a
    /// chapter's floors in ID order; the user's progress comes from the "infinity" row of the user
    /// document.
    /// </summary>
    public class InfinityModeDataRepository
    {
        public const int NORMAL_CHAPTER = 0;

        private const string STORY_KEY = "infinity";

        private readonly Dictionary<int, InfinityStageData> stageDataTable;
        private readonly Dictionary<int, InfinityChapterData> chapterDataTable;

        public InfinityModeDataRepository()
        {
            stageDataTable = BundleResources.LoadEncodedJson<Dictionary<int, InfinityStageData>>("Data/InfinityStageData")
                             ?? new Dictionary<int, InfinityStageData>();
            chapterDataTable = BundleResources.LoadEncodedJson<Dictionary<int, InfinityChapterData>>("Data/InfinityChapterData")
                               ?? new Dictionary<int, InfinityChapterData>();
            foreach (var pair in stageDataTable)
            {
                pair.Value.ClearData.StageID = pair.Key;
            }
        }

        /// <summary>
        /// Null for an ID that is no floor, such as the one after a chapter's last.
        /// </summary>
        public InfinityStageData GetStageData(int stageID)
        {
            InfinityStageData stageData;
            return stageDataTable.TryGetValue(stageID, out stageData) ? stageData : null;
        }

        public List<InfinityStageData> GetStageDatas()
        {
            return stageDataTable.Values.OrderBy(x => x.ID).ToList();
        }

        /// <summary>
        /// Null for an ID in no chapter.
        /// </summary>
        public InfinityChapterData GetChapterDataByStageId(int stageID)
        {
            return chapterDataTable.Values.FirstOrDefault(x => x.Contains(stageID));
        }

        public List<int> GetFirstStageIDs()
        {
            return chapterDataTable.Values.Select(x => x.StageIDFrom).ToList();
        }

        public InfinityStageData GetFirstStageData(int chapter)
        {
            return GetStageData(chapterDataTable[chapter].StageIDFrom);
        }

        public bool IsLastStage(int stageID)
        {
            var chapter = GetChapterDataByStageId(stageID);
            return chapter != null && chapter.StageIDTo == stageID;
        }

        public void LoadProgress()
        {
            int maxFinished = StageProgress.GetMaxFinished(STORY_KEY);
            foreach (var stageData in stageDataTable.Values)
            {
                stageData.ClearData.SetClearState(maxFinished);
            }
        }
    }
}
