/*
 * Loads the guild levels as a list when constructed and indexes them by each row's Level.
 */
using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The guild levels by level, in level order.
    /// </summary>
    public class GuildDataRepository
    {
        public SortedDictionary<int, GuildLevelData> GuildLevelDataDic { get; private set; }

        public GuildDataRepository()
        {
            GuildLevelDataDic = new SortedDictionary<int, GuildLevelData>();
            var levels = BundleResources.LoadEncodedJson<List<GuildLevelData>>("Data/GuildLevelData") ?? new List<GuildLevelData>();
            // A level listed twice keeps its last row, and a missing table leaves the dictionary
            // empty.
            foreach (var level in levels)
                GuildLevelDataDic[level.Level] = level;
        }
    }
}
