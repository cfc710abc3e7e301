/*
 * Loads the loading-screen tips from Data/TipSentenceData into a name-keyed table, empty when the
 * load gives null, and serves its keys and lookups without throwing for a missing name.
 */
using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The loading screens' tips by name.
    /// </summary>
    public class TipSentenceDataRepository
    {
        private readonly Dictionary<string, TipSentenceData> tipSentenceDataTable;

        public TipSentenceDataRepository()
        {
            tipSentenceDataTable = BundleResources.LoadEncodedJson<Dictionary<string, TipSentenceData>>("Data/TipSentenceData")
                                   ?? new Dictionary<string, TipSentenceData>();
        }

        public IEnumerable<string> GetAllKeys()
        {
            // The dictionary's live key collection rather than a copy.
            return tipSentenceDataTable.Keys;
        }

        /// <summary>
        /// Null for a name with no row.
        /// </summary>
        public TipSentenceData GetData(string key)
        {
            TipSentenceData data;
            return tipSentenceDataTable.TryGetValue(key, out data) ? data : null;
        }
    }
}
