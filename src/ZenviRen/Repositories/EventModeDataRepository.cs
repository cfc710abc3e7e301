using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The event stages by ID and the decorations of the event banners by link target.
    /// </summary>
    public class EventModeDataRepository
    {
        private readonly Dictionary<int, EventModeStageData> stageDataTable;
        private readonly Dictionary<string, EventModeDecorationData> decorationDataTable;

        public EventModeDataRepository()
        {
            stageDataTable = BundleResources.LoadEncodedJson<Dictionary<int, EventModeStageData>>("Data/EventModeStageData")
                             ?? new Dictionary<int, EventModeStageData>();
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
