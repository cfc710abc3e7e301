using System.Collections.Generic;
using EvtaRel;
using Melvezo;
using ZenviRen.UI;

namespace ZenviRen.Data
{
    /// <summary>
    /// One row of the reward table: the money, experience and tickets given, the point money of
    /// type MoneyType, the basic rewards given every time and the rewards drawn at random. The
    /// reward types are ProductType names.
    /// </summary>
    public class RewardData
    {
        public int RewardExp;
        public int RewardGold;
        public int RewardGem;
        public int RewardInstantCompleteTicket;
        public string MoneyType;
        public int RewardPoint;
        public string BasicRewardType1;
        public string BasicRewardName1;
        public int BasicRewardCount1;
        public string BasicRewardType2;
        public string BasicRewardName2;
        public int BasicRewardCount2;
        public string RewardType1;
        public string RewardName1;
        public int RewardCount1;
        public string RewardType2;
        public string RewardName2;
        public int RewardCount2;

        /// <summary>
        /// Every product the row can give, leaving out empty ones: money, experience and tickets
        /// first, then the basic rewards, then the random rewards.
        /// </summary>
        public List<ProductData> ToAvailableList()
        {
            var list = new List<ProductData>();
            AddMoney(list, EvtaRel.MoneyType.Gold.RawValue, RewardGold);
            AddMoney(list, EvtaRel.MoneyType.Gem.RawValue, RewardGem);
            AddMoney(list, MoneyType, RewardPoint);
            if (RewardExp > 0)
                list.Add(new ProductData(ProductType.Exp, "Exp", RewardExp));
            AddMoney(list, EvtaRel.MoneyType.InstantCompleteTicket.RawValue, RewardInstantCompleteTicket);
            AddProduct(list, BasicRewardType1, BasicRewardName1, BasicRewardCount1);
            AddProduct(list, BasicRewardType2, BasicRewardName2, BasicRewardCount2);
            AddProduct(list, RewardType1, RewardName1, RewardCount1);
            AddProduct(list, RewardType2, RewardName2, RewardCount2);
            return list;
        }

        private static void AddMoney(List<ProductData> list, string moneyType, int count)
        {
            if (!moneyType.IsNullOrEmpty() && count > 0)
                list.Add(new ProductData(ProductType.Money, moneyType, count));
        }

        private static void AddProduct(List<ProductData> list, string type, string name, int count)
        {
            if (!type.IsNullOrEmpty() && !name.IsNullOrEmpty() && count > 0)
                list.Add(new ProductData(type.Parse<ProductType>(), name, count));
        }
    }
}
