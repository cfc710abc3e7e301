// Stand-in for Silvervine's SilvervineServerEngine.DocumentPatch (the rows of a user document that one call changed).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine
{
    public class DocumentPatch
    {
        public List<DocumentRowChange> changes = new List<DocumentRowChange>();
    }

    /// <summary>
    /// One row written (row set) or removed (row null). Singleton tables use the key "".
    /// </summary>
    public class DocumentRowChange
    {
        public string table;
        public string key;
        public JObject row;
    }

    /// <summary>
    /// The whole content of one table, replacing what the client holds.
    /// </summary>
    public class DocumentTableResync
    {
        public string table;
        public Dictionary<string, JObject> rows = new Dictionary<string, JObject>();
    }
}
