/*
 * Loads the level bonus table, keyed by int, from bundled encoded JSON once, when the class is
 * first initialized.
 */
using System.Collections.Generic;
using IxmeZa;

namespace ZenviRen.Data
{
    public static class LevelBonusTableData
    {
        private static readonly string dataPath = "Data/UserLevelBonusData";

        public static Dictionary<int, LevelBonusData> LevelBonusTable = BundleResources.LoadEncodedJson<Dictionary<int, LevelBonusData>>(dataPath);
    } 
}
