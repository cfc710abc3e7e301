using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The challenge arena: its tiers by name, in Index order from the lowest, and its penalties
    /// by the day's win count, in win order.
    /// </summary>
    public class AdvancedArenaDataRepository
    {
        private readonly List<AdvancedArenaTierData> tierDataList;
        private readonly SortedDictionary<int, AdvancedArenaPaneltyData> penaltyDataTable;

        public AdvancedArenaDataRepository()
        {
            tierDataList = (BundleResources.LoadEncodedJson<List<AdvancedArenaTierData>>("Data/AdvancedArenaTierData")
                            ?? new List<AdvancedArenaTierData>()).OrderBy(x => x.Index).ToList();
            penaltyDataTable = new SortedDictionary<int, AdvancedArenaPaneltyData>(
                BundleResources.LoadEncodedJson<Dictionary<int, AdvancedArenaPaneltyData>>("Data/AdvancedArenaPaneltyData")
                ?? new Dictionary<int, AdvancedArenaPaneltyData>());
        }

        public bool ContainsTierData(string name)
        {
            return GetTierData(name) != null;
        }

        /// <summary>
        /// Null for a name that is no tier.
        /// </summary>
        public AdvancedArenaTierData GetTierData(string name)
        {
            return tierDataList.FirstOrDefault(x => x.Name == name);
        }

        public List<AdvancedArenaTierData> GetAllTierData()
        {
            return tierDataList;
        }

        public bool ContainsPenaltyData(int winCount)
        {
            return penaltyDataTable.ContainsKey(winCount);
        }

        public AdvancedArenaPaneltyData GetPenaltyData(int winCount)
        {
            return penaltyDataTable[winCount];
        }

        public IEnumerable<AdvancedArenaPaneltyData> GetAllPenaltyData()
        {
            return penaltyDataTable.Values;
        }
    }
}
