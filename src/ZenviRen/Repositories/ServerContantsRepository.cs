using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The server's set-up values by name; callers keep their own default for a missing one.
    /// </summary>
    public class ServerContantsRepository
    {
        private readonly Dictionary<string, ServerConstatntData> table;

        public ServerContantsRepository()
        {
            table = BundleResources.LoadEncodedJson<Dictionary<string, ServerConstatntData>>("Data/ServerConstantData")
                    ?? new Dictionary<string, ServerConstatntData>();
        }

        /// <summary>
        /// Null for a name with no value.
        /// </summary>
        public ServerConstatntData Find(string key)
        {
            ServerConstatntData data;
            return key != null && table.TryGetValue(key, out data) ? data : null;
        }
    }
}
