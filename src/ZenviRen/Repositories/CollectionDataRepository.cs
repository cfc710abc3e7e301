/*
 * Merges two JSON tables into one dictionary when constructed: the card book's collections first,
 * then the minions' collections.
 */
using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The card book's collections by name (Data/CollectionData), and the minions' collections
    /// (Data/CollectionMinionData).
    /// </summary>
    public class CollectionDataRepository
    {
        public Dictionary<string, CollectionData> CollectionDictionary { get; private set; }

        public CollectionDataRepository()
        {
            CollectionDictionary = new Dictionary<string, CollectionData>();
            // Order matters: a name found in both tables keeps the minion table's row, because the
            // later write replaces the earlier one.
            foreach (var path in new[] { "Data/CollectionData", "Data/CollectionMinionData" })
            {
                var table = BundleResources.LoadEncodedJson<Dictionary<string, CollectionData>>(path);
                // A missing table is skipped, so the other table still loads.
                if (table == null)
                    continue;
                foreach (var pair in table)
                    CollectionDictionary[pair.Key] = pair.Value;
            }
        }
    }
}
