/*
 * One level's bonus entry, carrying the BonusHp value read from JSON.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class LevelBonusData
    {
        [JsonProperty]
        public readonly int BonusHp;
    }
}
