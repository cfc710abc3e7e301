using System.Collections.Generic;

namespace EvtaRel.Data
{
    /// <summary>
    /// One table read from a JSON sheet, keyed by its key column. Get returns the row, or the
    /// default value when no row has the key.
    /// </summary>
    public class JsonSheet<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public JsonSheet()
        {
        }

        public JsonSheet(IDictionary<TKey, TValue> rows)
            : base(rows)
        {
        }

        public TValue Get(TKey key)
        {
            TValue value;
            return TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
