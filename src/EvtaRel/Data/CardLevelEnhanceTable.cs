using System.Collections.Generic;

namespace EvtaRel.Data
{
    /// <summary>
    /// How much a card's attack and HP grow with its level. EnhanceTable maps a rarity name to the
    /// percent bonus of each level, index 0 being level 1: {"Common": [0, 10, 20], ...}.
    /// </summary>
    public class CardLevelEnhanceTable
    {
        public CardLevelEnhanceTable(Dictionary<string, List<int>> enhanceTable)
        {
            EnhanceTable = enhanceTable ?? new Dictionary<string, List<int>>();
        }

        public Dictionary<string, List<int>> EnhanceTable { get; private set; }
    }
}
