/*
 * Supplies the list of card asset bundle names treated as valid. The real repository asks
 * AssetBundleModule through a ValidBundlesQuery filtered to card data. The mock builds names from
 * every card name in the data DB and initializes the DB first if needed. Both start with an empty
 * list, and ValidAssetBundleNames returns the stored list itself until Update replaces it.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.AssetBundle
{
    public class ValidAssetBundleQuerist
    {
    }

    public static class ValidAssetBundleQueristExt
    {
        public static List<string> QueryValidCardAssetBundleNames(this ValidAssetBundleQuerist querist)
        {
            var query = GetValidCardAssetBundlesQuery();
            // When Query reports failure, an empty list is returned instead of null.
            if (query.Query())
                return query.ValidAssetBundleNames.ToList();
            return new List<string>();
        }

        static AssetBundleModule.ValidBundlesQuery GetValidCardAssetBundlesQuery()
        {
            var query = new AssetBundleModule.ValidBundlesQuery();
            query.FilterType = AssetBundleModule.ValidBundlesQuery.BundleType.CardData;
            return query;
        }
    }

    public class ValidCardAssetBundleRepository : ValidAssetBundleRepository
    {
        private List<string> validCardAssetBundleNames = new List<string>();

        public List<string> ValidAssetBundleNames()
        {
            return validCardAssetBundleNames;
        }

        public void Update()
        {
            var querist = new ValidAssetBundleQuerist();
            validCardAssetBundleNames = querist.QueryValidCardAssetBundleNames();
        }
    }

    public class ValidCardAssetBundleRepositoryMock : ValidAssetBundleRepository
    {
        private List<string> validCardAssetBundleNames = new List<string>();

        public ValidCardAssetBundleRepositoryMock()
        {
            // Runs both DB init phases, pre then post asset bundle, only when the DB is not yet
            // initialized, so Update can read card names.
            if (!ZenviRen.Data.DB.IsInitialized)
            {
                ZenviRen.Data.DB.PreAssetBundleInit();
                ZenviRen.Data.DB.PostAssetBundleInit();
            }
        }

        public List<string> ValidAssetBundleNames()
        {
            return validCardAssetBundleNames;
        }

        public void Update()
        {
            var cardNames = Data.DB.CardDataRepository.GetAllCardNames();
            validCardAssetBundleNames = cardNames.Select((cardName) => AssetBundleManager.BundleNameOfCardData(cardName)).ToList();
        }
    }
}
