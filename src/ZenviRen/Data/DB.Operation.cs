/*
 * Gives the partial LoadOperationTable a body, so LoadBundleTables builds a fresh
 * OperationDataManager on each call.
 */
namespace ZenviRen.Data
{
    public static partial class DB
    {
        public static OperationDataManager OperationDataManager { get; private set; }

        static partial void LoadOperationTable()
        {
            OperationDataManager = new OperationDataManager();
        }
    }
}
