/*
 * Declares ShopDataRepository, which LoadBundleTables sets when PostAssetBundleInit runs.
 */
using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        public static ShopDataRepository ShopDataRepository { get; private set; }
    }
}
