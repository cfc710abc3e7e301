using System.Collections.Generic;
using IxmeZa;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The card level-enhance table that a duel's CardLevelEnhanceTable wraps: per rarity name,
    /// the percent that each level adds to a character's attack and HP, entry 0 being level 1.
    /// </summary>
    public class CardLevelEnhanceDataRepository
    {
        public CardLevelEnhanceDataRepository()
        {
            EnhanceTable = BundleResources.LoadEncodedJson<Dictionary<string, List<int>>>("Data/CardLevelEnhanceData");
        }

        public Dictionary<string, List<int>> EnhanceTable { get; private set; }
    }
}
