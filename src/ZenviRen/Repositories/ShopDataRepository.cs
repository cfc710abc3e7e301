using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The shops that the user may restock, by shop name.
    /// </summary>
    public class ShopDataRepository
    {
        public Dictionary<string, ShopData> Data { get; private set; }

        public ShopDataRepository()
        {
            Data = BundleResources.LoadEncodedJson<Dictionary<string, ShopData>>("Data/ShopData")
                   ?? new Dictionary<string, ShopData>();
        }

        /// <summary>
        /// Null for a shop that is not restocked by the user.
        /// </summary>
        public ShopData Find(string shopName)
        {
            ShopData data;
            return shopName != null && Data.TryGetValue(shopName, out data) ? data : null;
        }
    }
}
