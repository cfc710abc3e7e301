/*
 * Loads the onomatopoeia table from encoded JSON once, when the repository is built; a failed load
 * leaves the table empty. Lookups never return null: a type without a row gets a fresh data object
 * whose prefab path is empty.
 */
using System.Collections.Generic;
using IxmeZa;
using ZenviRen.DuelScene;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The all-out attack's onomatopoeias, keyed by type.
    /// </summary>
    public class AllOutAttackSequenceDataRepository
    {
        private readonly Dictionary<AllOutAttackOnomatopoeicType, AllOutAttackOnomatopoeicData> onomatopoeicTable;

        public AllOutAttackSequenceDataRepository()
        {
            onomatopoeicTable = BundleResources.LoadEncodedJson<Dictionary<AllOutAttackOnomatopoeicType, AllOutAttackOnomatopoeicData>>("Data/AllOutAttackOnomatopoeicData")
                                ?? new Dictionary<AllOutAttackOnomatopoeicType, AllOutAttackOnomatopoeicData>();
        }

        /// <summary>
        /// A type with no row has no prefab.
        /// </summary>
        public AllOutAttackOnomatopoeicData GetData(AllOutAttackOnomatopoeicType type)
        {
            AllOutAttackOnomatopoeicData data;
            // A new object is made on each miss, so changing one does not affect later lookups.
            return onomatopoeicTable.TryGetValue(type, out data) ? data : new AllOutAttackOnomatopoeicData();
        }
    }
}
