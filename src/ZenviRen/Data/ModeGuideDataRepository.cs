/*
 * Loads the mode guides keyed by string at construction and offers lookup by key, by player level,
 * or as a list sorted by Index.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using IxmeZa;
using System.Linq;
namespace ZenviRen.Data
{
    public class ModeGuideDataRepository
    {
        private readonly Dictionary<string, ModeGuideData> data;

        public ModeGuideDataRepository()
        {
            data = BundleResources.LoadEncodedJson<Dictionary<string, ModeGuideData>>("Data/ModeGuideData");
        }

        public ModeGuideData GetData(string key)
        {
            // The indexer throws KeyNotFoundException for an unknown key.
            return data[key];
        }

        public ModeGuideData GetData(int userLevel)
        {
            // Sorts by Index, then takes the last entry the player has reached. For example, with
            // entries Index 1/level 1, Index 2/level 5 and Index 3/level 10, userLevel 7 returns
            // Index 2. It returns null when userLevel is below every PlayerLevel.
            var modeGuide = data.Values.OrderBy(x => x.Index).LastOrDefault(x => userLevel >= x.PlayerLevel);
            return modeGuide;
        }

        public List<ModeGuideData> GetDatas()
        {
            return data.Values.OrderBy(x => x.Index).ToList();
        }
    }
}
