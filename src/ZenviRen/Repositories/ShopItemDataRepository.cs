/*
 * Loads the shop items from Data/ShopItemData into a name-keyed table, empty when the load gives
 * null, and copies each key into its item's Name.
 */
using System.Collections.Generic;
using IxmeZa;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The shops' items by item name.
    /// </summary>
    public class ShopItemDataRepository
    {
        public Dictionary<string, ShopItemData> Data { get; private set; }

        public ShopItemDataRepository()
        {
            Data = BundleResources.LoadEncodedJson<Dictionary<string, ShopItemData>>("Data/ShopItemData")
                   ?? new Dictionary<string, ShopItemData>();
            foreach (var pair in Data)
                pair.Value.Name = pair.Key;
        }

        public ShopItemData Get(string name)
        {
            // Throws KeyNotFoundException for an unknown name.
            return Data[name];
        }
    }
}
