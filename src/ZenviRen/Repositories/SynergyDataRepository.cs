using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using IxmeZa;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The synergy teams, with each team's card names built from the collection sheets.
    /// </summary>
    public class SynergyDataRepository : SynergyTable
    {
        public SynergyDataRepository()
        {
            SynergyDataTable = BundleResources.LoadEncodedJson<JsonSheet<string, SynergyData>>("Data/SynergyData");
            var collectionData = BundleResources.LoadEncodedJson<JsonSheet<string, Dictionary<string, string>>>("Data/CollectionData");
            var collectionMinionData = BundleResources.LoadEncodedJson<JsonSheet<string, Dictionary<string, string>>>("Data/CollectionMinionData");
            InitializeSynergyTable(collectionData, collectionMinionData);
        }

        /// <summary>
        /// Null for a name that is no synergy.
        /// </summary>
        public SynergyData GetSynergyData(string name)
        {
            return SynergyDataTable.Get(name);
        }

        /// <summary>
        /// The synergy whose minion collection is the given one, or null.
        /// </summary>
        public SynergyData GetSynergyTeamByCollectionMinion(string collectionMinion)
        {
            return SynergyDataTable.Values.FirstOrDefault(x => x.CollectionMinion == collectionMinion);
        }
    }
}
