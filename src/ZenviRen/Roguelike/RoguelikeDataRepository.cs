/*
 * Static lookups over the roguelike stage and power-up tables, each deserialized on first access
 * and cached in a static field so that later calls share the same objects.
 */
using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Roguelike
{
    /// <summary>
    /// The roguelike tables (Data/RoguelikeStageData, Data/PowerUpData), read on first use.
    /// </summary>
    public static class RoguelikeDataRepository
    {
        private static Dictionary<int, RoguelikeStageData> stageTable;
        private static List<PowerUpData> powerUpList;

        private static Dictionary<int, RoguelikeStageData> StageTable
        {
            get
            {
                // The first stage lookup loads the table; GetStageData and GetStageDataList both
                // read it through this property.
                if (stageTable == null)
                    stageTable = BundleResources.LoadEncodedJson<Dictionary<int, RoguelikeStageData>>("Data/RoguelikeStageData");
                return stageTable;
            }
        }

        public static RoguelikeStageData GetStageData(int stageId)
        {
            RoguelikeStageData stageData;
            // An unknown stage ID gives null rather than throwing.
            return StageTable.TryGetValue(stageId, out stageData) ? stageData : null;
        }

        /// <summary>
        /// The stages of one kind of duel node, in table order.
        /// </summary>
        public static List<RoguelikeStageData> GetStageDataList(RoguelikeEventType type)
        {
            // Builds a new list on each call by scanning every stage.
            return StageTable.Values.Where(x => x.Type == type).ToList();
        }

        public static List<PowerUpData> GetPowerUpDataList()
        {
            if (powerUpList == null)
                powerUpList = BundleResources.LoadEncodedJson<List<PowerUpData>>("Data/PowerUpData");
            // Every caller shares this cached list.
            return powerUpList;
        }
    }
}
