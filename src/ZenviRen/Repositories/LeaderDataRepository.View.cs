/*
 * Holds the view half of the leader repository. The main constructor calls LoadViewTables, which
 * loads three tables and uses an empty default for any that is missing, so the lookups below never
 * meet a null table.
 */
using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// Where the leaders' figures stand in the duel and on the PVP entrance screen. A leader with
    /// no row stands where the common offsets put it.
    /// </summary>
    public partial class LeaderDataRepository
    {
        /// <summary>
        /// Per leader name, then per screen resolution, the offsets of the leader's figure.
        /// </summary>
        private Dictionary<string, Dictionary<LeaderDataResolutions.ScreenResolution, LeaderOffsetData>> offsetDataTable;
        private LeaderOffsetData commonOffsetData;
        private Dictionary<string, LeaderEntranceData> entranceDataTable;

        /// <summary>
        /// Must run before any lookup, which is why these fields are set here instead of being
        /// readonly.
        /// </summary>
        private void LoadViewTables()
        {
            offsetDataTable = BundleResources.LoadEncodedJson<Dictionary<string, Dictionary<LeaderDataResolutions.ScreenResolution, LeaderOffsetData>>>("Data/LeaderOffsetData")
                              ?? new Dictionary<string, Dictionary<LeaderDataResolutions.ScreenResolution, LeaderOffsetData>>();
            commonOffsetData = BundleResources.LoadEncodedJson<LeaderOffsetData>("Data/LeaderCommonOffsetData") ?? new LeaderOffsetData();
            entranceDataTable = BundleResources.LoadEncodedJson<Dictionary<string, LeaderEntranceData>>("Data/LeaderEntranceData")
                                ?? new Dictionary<string, LeaderEntranceData>();
        }

        /// <summary>
        /// Both the name and the resolution must have a row; otherwise a new default
        /// LeaderOffsetData is returned, not the common offsets.
        /// </summary>
        public LeaderOffsetData GetOffsetData(string name, LeaderDataResolutions.ScreenResolution resolution)
        {
            Dictionary<LeaderDataResolutions.ScreenResolution, LeaderOffsetData> offsets;
            LeaderOffsetData offsetData;
            if (name != null && offsetDataTable.TryGetValue(name, out offsets) && offsets.TryGetValue(resolution, out offsetData))
                return offsetData;
            return new LeaderOffsetData();
        }

        /// <summary>
        /// Returns the same instance on every call, and a missing table gives a default
        /// LeaderOffsetData.
        /// </summary>
        public LeaderOffsetData GetCommonOffsetData()
        {
            return commonOffsetData;
        }

        public LeaderEntranceData GetEntranceData(string name)
        {
            LeaderEntranceData entranceData;
            // A null or unknown name gets a new default LeaderEntranceData instead of null, so
            // callers need no null check.
            return name != null && entranceDataTable.TryGetValue(name, out entranceData) ? entranceData : new LeaderEntranceData();
        }
    }
}
