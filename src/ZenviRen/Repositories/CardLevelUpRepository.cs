using System.Collections.Generic;
using EvtaRel;
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// What a card level-up costs, per rarity name: entry 0 is the step from level 1 to level 2.
    /// A level with no step, such as a card's last level, costs 0 cards and 0 gold.
    /// </summary>
    public class CardLevelUpRepository
    {
        [JsonObject(MemberSerialization.OptOut)]
        public class LevelUpCost
        {
            public int Count;
            public int Gold;
        }

        private readonly Dictionary<string, List<LevelUpCost>> levelUpTable;

        public CardLevelUpRepository()
        {
            levelUpTable = BundleResources.LoadEncodedJson<Dictionary<string, List<LevelUpCost>>>("Data/CardLevelUpData");
        }

        public int GetRequiredCount(CardRarity rarity, int level)
        {
            var cost = Find(rarity, level);
            return cost == null ? 0 : cost.Count;
        }

        public int GetRequiredGold(CardRarity rarity, int level)
        {
            var cost = Find(rarity, level);
            return cost == null ? 0 : cost.Gold;
        }

        private LevelUpCost Find(CardRarity rarity, int level)
        {
            List<LevelUpCost> costs;
            if (!levelUpTable.TryGetValue(rarity.RawValue, out costs) || level < 1 || level > costs.Count)
            {
                return null;
            }
            return costs[level - 1];
        }
    }
}
