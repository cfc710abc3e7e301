/*
 * Loads the rarity table, keyed by raw rarity names, once when constructed and re-keys it by
 * CardRarity; a missing table leaves Data empty.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The card rarities' particle money and rates, by rarity.
    /// </summary>
    public class CardRarityDataRepository
    {
        public Dictionary<CardRarity, CardRarityData> Data { get; private set; }

        public CardRarityDataRepository()
        {
            var table = BundleResources.LoadEncodedJson<Dictionary<string, CardRarityData>>("Data/CardRarityData")
                        ?? new Dictionary<string, CardRarityData>();
            // Each string key becomes its CardRarity, and two keys that give the same rarity make
            // ToDictionary throw.
            Data = table.ToDictionary(x => EnumImpl<CardRarity>.FromRawValue(x.Key), x => x.Value);
        }
    }
}
