using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The event stages by ID, their groups (the events) by ID and the decorations of the event
    /// banners by link target.
    /// </summary>
    public class EventModeDataRepository
    {
        private readonly Dictionary<int, EventModeStageData> stageDataTable;
        private readonly Dictionary<string, EventModeStageGroupData> stageGroupDataTable;
        private readonly Dictionary<string, EventModeDecorationData> decorationDataTable;

        public EventModeDataRepository()
        {
            stageDataTable = BundleResources.LoadEncodedJson<Dictionary<int, EventModeStageData>>("Data/EventModeStageData")
                             ?? new Dictionary<int, EventModeStageData>();
            stageGroupDataTable = BundleResources.LoadEncodedJson<Dictionary<string, EventModeStageGroupData>>("Data/EventModeStageGroupData")
                                  ?? new Dictionary<string, EventModeStageGroupData>();
            decorationDataTable = BundleResources.LoadEncodedJson<Dictionary<string, EventModeDecorationData>>("Data/EventModeDecorationData")
                                  ?? new Dictionary<string, EventModeDecorationData>();
            foreach (var pair in stageDataTable)
            {
                pair.Value.ClearData.StageID = pair.Key;
            }
        }

        /// <summary>
        /// Null for an ID that is no event stage.
        /// </summary>
        public EventModeStageData GetStageData(int stageID)
        {
            EventModeStageData stageData;
            return stageDataTable.TryGetValue(stageID, out stageData) ? stageData : null;
        }

        /// <summary>
        /// The highest stage ID of the group.
        /// </summary>
        public int GetLastStageId(string stageGroupId)
        {
            return stageDataTable.Values.Where(x => x.StageGroupId == stageGroupId).Max(x => x.ID);
        }

        /// <summary>
        /// Null for an ID that is no event.
        /// </summary>
        public EventModeStageGroupData GetStageGroupData(string stageGroupId)
        {
            EventModeStageGroupData stageGroupData;
            return stageGroupId != null && stageGroupDataTable.TryGetValue(stageGroupId, out stageGroupData) ? stageGroupData : null;
        }

        public List<EventModeStageGroupData> GetStageGroupDatas()
        {
            return stageGroupDataTable.Values.ToList();
        }

        /// <summary>
        /// The group's stages in ID order.
        /// </summary>
        public List<EventModeStageData> GetStageDatas(string stageGroupId)
        {
            return stageDataTable.Values.Where(x => x.StageGroupId == stageGroupId).OrderBy(x => x.ID).ToList();
        }

        /// <summary>
        /// Sets every stage's clear count from the user document, and its state: a stage cleared
        /// once is cleared, the first of its group not yet cleared is to clear, the later ones
        /// are locked.
        /// </summary>
        public void LoadProgress()
        {
            foreach (var group in stageDataTable.Values.GroupBy(x => x.StageGroupId))
            {
                bool toClearFound = false;
                foreach (var stageData in group.OrderBy(x => x.ID))
                {
                    stageData.ClearData.ClearCount = StageProgress.GetEventStageClearCount(stageData.ID);
                    if (stageData.ClearData.ClearCount > 0)
                    {
                        stageData.ClearData.State = StageState.Cleared;
                    }
                    else
                    {
                        stageData.ClearData.State = toClearFound ? StageState.NotCleared : StageState.ToClear;
                        toClearFound = true;
                    }
                }
            }
        }

        public bool ContainsDecorationData(string linkTarget)
        {
            return linkTarget != null && decorationDataTable.ContainsKey(linkTarget);
        }

        public EventModeDecorationData GetDecorationData(string linkTarget)
        {
            return decorationDataTable[linkTarget];
        }
    }
}
