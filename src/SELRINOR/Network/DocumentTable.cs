using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SELRINOR.Network
{
    /// <summary>
    /// One table of the user's server document as the client holds it: rows by the server's row
    /// key.
    /// </summary>
    public abstract class DocumentTable
    {
        protected static readonly JsonSerializer serializer = JsonSerializer.CreateDefault();

        public string Name { get; private set; }

        protected DocumentTable(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Writes the row under the key, or removes the key's row when row is null.
        /// </summary>
        public abstract void Write(string key, JObject row);

        public abstract void Clear();
    }

    /// <summary>
    /// A table of many rows: ReadByKey(key) finds a row by its key (a name, an EnumImpl value or
    /// an enum, written as the server writes it), null when the user has none.
    /// </summary>
    public class DocumentTable<KeyType, RowType> : DocumentTable where RowType : class
    {
        private readonly Dictionary<string, RowType> rows = new Dictionary<string, RowType>();

        public DocumentTable(string name) : base(name)
        {
        }

        public RowType ReadByKey(KeyType key)
        {
            RowType row;
            if (key != null && rows.TryGetValue(key.ToString(), out row))
            {
                return row;
            }
            return null;
        }

        public IEnumerable<RowType> ReadAll()
        {
            return new List<RowType>(rows.Values);
        }

        public override void Write(string key, JObject row)
        {
            if (row == null)
            {
                rows.Remove(key);
                return;
            }
            var value = row.ToObject<RowType>(serializer);
            var identified = value as DocumentRow;
            if (identified != null)
            {
                long id;
                long.TryParse(key, out id);
                identified.RowId = id;
            }
            rows[key] = value;
        }

        public override void Clear()
        {
            rows.Clear();
        }
    }

    /// <summary>
    /// A table of one row (the server's key ""): TryRead() gives it, null before the server sent
    /// it.
    /// </summary>
    public class DocumentSingleton<RowType> : DocumentTable where RowType : class
    {
        private RowType row;

        public DocumentSingleton(string name) : base(name)
        {
        }

        public RowType TryRead()
        {
            return row;
        }

        public override void Write(string key, JObject row)
        {
            this.row = row == null ? null : row.ToObject<RowType>(serializer);
        }

        public override void Clear()
        {
            row = null;
        }
    }

    /// <summary>
    /// A row whose key is a number the server gave it (a ticket, a mail): RowId is that key.
    /// </summary>
    public abstract class DocumentRow
    {
        [JsonIgnore]
        public long RowId { get; set; }
    }
}
