using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The campaign: its stages by ID and its world map pages (stage groups) by page number. The
    /// user's progress comes from the "story" row of the user document.
    /// </summary>
    public class CampaignStageDataManager
    {
        private const string STORY_KEY = "story";

        public readonly Dictionary<int, CampaignStageData> stageDataTable;
        private readonly Dictionary<int, CampaignStageGroupData> stageGroupDataTable;

        public CampaignStageDataManager()
        {
            stageDataTable = BundleResources.LoadEncodedJson<Dictionary<int, CampaignStageData>>("Data/CampaignStageData")
                             ?? new Dictionary<int, CampaignStageData>();
            stageGroupDataTable = new Dictionary<int, CampaignStageGroupData>();
            var groups = BundleResources.LoadEncodedJson<List<CampaignStageGroupData>>("Data/CampaignStageGroupData");
            foreach (var group in groups ?? new List<CampaignStageGroupData>())
            {
                group.Stages = stageDataTable.Values.Where(x => group.Contains(x.ID)).OrderBy(x => x.ID).ToList();
                stageGroupDataTable[group.Page] = group;
            }
            foreach (var pair in stageDataTable)
            {
                pair.Value.ClearData.StageID = pair.Key;
            }
        }

        public bool ContainsStageData(int stageID)
        {
            return stageDataTable.ContainsKey(stageID);
        }

        /// <summary>
        /// Null for an ID that is no campaign stage.
        /// </summary>
        public CampaignStageData GetStageDataByID(int stageID)
        {
            CampaignStageData stageData;
            return stageDataTable.TryGetValue(stageID, out stageData) ? stageData : null;
        }

        public int GetFirstStageID()
        {
            return stageDataTable.Keys.Min();
        }

        public int GetLastStageID()
        {
            return stageDataTable.Keys.Max();
        }

        public int GetChapterNumByStageID(int stageID)
        {
            return GetStageGroupDataByStageID(stageID).ChapterNum;
        }

        /// <summary>
        /// Null for a page that does not exist.
        /// </summary>
        public CampaignStageGroupData GetStageGroupData(int page)
        {
            CampaignStageGroupData group;
            return stageGroupDataTable.TryGetValue(page, out group) ? group : null;
        }

        public CampaignStageGroupData GetStageGroupDataByStageID(int stageID)
        {
            return stageGroupDataTable.Values.FirstOrDefault(x => x.Contains(stageID));
        }

        /// <summary>
        /// The stage the user plays next: the first stage after the last one finished, or the last
        /// stage once every stage is finished.
        /// </summary>
        public int GetSucceedingStageID()
        {
            int maxFinished = StageProgress.GetMaxFinished(STORY_KEY);
            var ids = stageDataTable.Keys.Where(x => x > maxFinished);
            return ids.Any() ? ids.Min() : GetLastStageID();
        }

        /// <summary>
        /// A page is reachable once its first stage is the succeeding stage or before it.
        /// </summary>
        public bool IsReachableStageGroupData(int page)
        {
            var group = GetStageGroupData(page);
            return group != null && group.StageIDFrom <= GetSucceedingStageID();
        }

        public StageState GetStageClearStateFromUserDocument(int stageID)
        {
            return StageProgress.GetState(stageID, StageProgress.GetMaxFinished(STORY_KEY), GetSucceedingStageID());
        }

        public void LoadProgress()
        {
            int maxFinished = StageProgress.GetMaxFinished(STORY_KEY);
            int succeedingStageID = stageDataTable.Count > 0 ? GetSucceedingStageID() : 0;
            foreach (var stageData in stageDataTable.Values)
            {
                stageData.ClearData.State = StageProgress.GetState(stageData.ID, maxFinished, succeedingStageID);
            }
        }
    }
}
