// Stand-in for the game's server: one user's account and the document of tables the client replicates.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public class ServerUser
    {
        public long Id { get; private set; }
        public string Token { get; private set; }
        public UserDocument Document { get; private set; }

        /// <summary>
        /// The duel the server let the user start and not yet finish: its kind ("AIPractice",
        /// "AIDuel", "Story", ...), deck slot and, for a stage, "stageType/stageId".
        /// </summary>
        public string DuelKind { get; set; }
        public int DuelDeckIndex { get; set; }
        public string DuelStage { get; set; }

        /// <summary>
        /// The id the user's last mail got; mail ids are never given twice.
        /// </summary>
        public long LastMailId { get; set; }

        internal ServerUser(long id, string name, string token)
        {
            Id = id;
            Token = token;
            Document = new UserDocument();
            Document.Write("account", "", new JObject
            {
                ["userId"] = id,
                ["name"] = name,
                ["timezoneOffset"] = 0,
            });
        }
    }

    /// <summary>
    /// Tables of rows by key ("" for a table of one row). Every write is kept for the next patch.
    /// </summary>
    public class UserDocument
    {
        private readonly Dictionary<string, Dictionary<string, JObject>> tables = new Dictionary<string, Dictionary<string, JObject>>();
        private DocumentPatch patch = new DocumentPatch();

        public JObject Read(string table, string key)
        {
            Dictionary<string, JObject> rows;
            JObject row;
            if (tables.TryGetValue(table, out rows) && rows.TryGetValue(key, out row))
            {
                return (JObject)row.DeepClone();
            }
            return null;
        }

        public List<JObject> ReadAll(string table)
        {
            var list = new List<JObject>();
            Dictionary<string, JObject> rows;
            if (tables.TryGetValue(table, out rows))
            {
                foreach (var row in rows.Values)
                {
                    list.Add((JObject)row.DeepClone());
                }
            }
            return list;
        }

        public void Write(string table, string key, JObject row)
        {
            Dictionary<string, JObject> rows;
            if (!tables.TryGetValue(table, out rows))
            {
                rows = new Dictionary<string, JObject>();
                tables.Add(table, rows);
            }
            rows[key] = (JObject)row.DeepClone();
            patch.changes.Add(new DocumentRowChange { table = table, key = key, row = (JObject)row.DeepClone() });
        }

        public void Remove(string table, string key)
        {
            Dictionary<string, JObject> rows;
            if (tables.TryGetValue(table, out rows) && rows.Remove(key))
            {
                patch.changes.Add(new DocumentRowChange { table = table, key = key, row = null });
            }
        }

        /// <summary>
        /// The changes since the last call.
        /// </summary>
        public DocumentPatch TakePatch()
        {
            var taken = patch;
            patch = new DocumentPatch();
            return taken;
        }

        public List<DocumentTableResync> ResyncAll()
        {
            var list = new List<DocumentTableResync>();
            foreach (var table in tables)
            {
                var resync = new DocumentTableResync { table = table.Key };
                foreach (var row in table.Value)
                {
                    resync.rows.Add(row.Key, (JObject)row.Value.DeepClone());
                }
                list.Add(resync);
            }
            return list;
        }
    }
}
