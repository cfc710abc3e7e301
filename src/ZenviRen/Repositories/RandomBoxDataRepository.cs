using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The shop's random boxes and personal chests by product name.
    /// </summary>
    public class RandomBoxDataRepository
    {
        private readonly Dictionary<string, RandomBoxData> randomBoxDataTable;
        private readonly Dictionary<string, RandomBoxPersonalChestData> personalChestDataTable;

        public RandomBoxDataRepository()
        {
            randomBoxDataTable = BundleResources.LoadEncodedJson<Dictionary<string, RandomBoxData>>("Data/RandomBoxData")
                                 ?? new Dictionary<string, RandomBoxData>();
            personalChestDataTable = BundleResources.LoadEncodedJson<Dictionary<string, RandomBoxPersonalChestData>>("Data/PersonalChestData")
                                     ?? new Dictionary<string, RandomBoxPersonalChestData>();
            foreach (var pair in personalChestDataTable)
                pair.Value.ChestName = pair.Key;
        }

        /// <summary>
        /// Null for a product that is no random box.
        /// </summary>
        public RandomBoxData GetRandomBoxData(string name)
        {
            RandomBoxData data;
            return name != null && randomBoxDataTable.TryGetValue(name, out data) ? data : null;
        }

        /// <summary>
        /// Null for a product that is no personal chest.
        /// </summary>
        public RandomBoxPersonalChestData GetPersonalChest(string name)
        {
            RandomBoxPersonalChestData data;
            return name != null && personalChestDataTable.TryGetValue(name, out data) ? data : null;
        }

        /// <summary>
        /// How many cards one chest gives; 0 for a product that is no personal chest.
        /// </summary>
        public int GetPersonalChestCount(string chestName)
        {
            var chest = GetPersonalChest(chestName);
            return chest == null ? 0 : chest.Count;
        }
    }
}
