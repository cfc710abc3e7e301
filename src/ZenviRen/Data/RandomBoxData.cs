using System.Collections.Generic;

namespace ZenviRen.Data
{
    /// <summary>
    /// A random box of the shop: its picture, the localization keys of its odds texts, and the
    /// cards it features ("pickup" cards, which give it the event layout).
    /// </summary>
    public class RandomBoxData
    {
        public string Image;
        public string PrCopyKey;
        public string ProbabilityTextKey;
        public List<string> PickupCardNames = new List<string>();

        public List<string> GetPickupCardNameList()
        {
            return PickupCardNames;
        }
    }

    /// <summary>
    /// A personal chest: the cards it holds, with how many of each, and how many cards one chest
    /// gives.
    /// </summary>
    public class RandomBoxPersonalChestData
    {
        public string ChestName;
        public int Count;
        public Dictionary<string, int> CardCountDic = new Dictionary<string, int>();
    }
}
