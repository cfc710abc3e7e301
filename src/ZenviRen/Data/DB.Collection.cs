using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        static CollectionDataRepository collectionDataRepository;

        /// <summary>
        /// The card book's collections, read when first used.
        /// </summary>
        public static CollectionDataRepository CollectionDataRepository
        {
            get { return collectionDataRepository ?? (collectionDataRepository = new CollectionDataRepository()); }
        }
    }
}
