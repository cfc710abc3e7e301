/*
 * Lazily loads the required-experience table into one shared instance on the first
 * GetLevelTableData call and returns that instance on every later call.
 */
using System.Collections.Generic;
using System.Linq;
using IxmeZa;

namespace ZenviRen.Data
{
    public class LevelData
    {
        public int level;
        public int requiredExp;
    }

    public class LevelTableData
    {
        public Dictionary<int, LevelData> levelTable;

        private static LevelTableData singleton;

        public int MaxUserLevel { get; private set; }

        public static LevelTableData GetLevelTableData()
        {
            // Once loaded, the table is never reloaded, even if the bundled data changes.
            if (singleton != null) { return singleton; }

            string dataPath = "Data/UserLevelExpData";
            LevelTableData data = new LevelTableData();
            data.levelTable = BundleResources.LoadEncodedJson<Dictionary<int, LevelData>>(dataPath);
            singleton = data;

            // Takes the last key the dictionary enumerates and adds one. With keys 1 to 30 loaded
            // in order, MaxUserLevel is 31.
            singleton.MaxUserLevel = singleton.levelTable.Keys.Last() + 1;

            return singleton;
        }
    }
}
