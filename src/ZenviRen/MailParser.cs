using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using ZenviRen.UI;

namespace ZenviRen
{
    /// <summary>
    /// Reads the server's parcels into the rewards the popups show. A parcel entry is
    /// [product type, name, count], and a card drawn from a random box adds the box's name.
    /// </summary>
    public static class MailParser
    {
        public static IEnumerable<MailRewardData> Parse(List<string[]> data)
        {
            foreach (var entry in data)
            {
                MailRewardData reward = entry[0] == "Card" ? new MailCardRewardData { RandomName = entry.Length > 3 ? entry[3] : null } : new MailRewardData();
                reward.ProductType = entry[0];
                reward.ProductName = entry[1];
                reward.Count = int.Parse(entry[2]);
                yield return reward;
            }
        }

        /// <summary>
        /// One reward per product (type and name), holding the counts of all of them, in the
        /// order each product first comes.
        /// </summary>
        public static List<MailRewardData> Distinct(List<MailRewardData> rewards)
        {
            var result = new List<MailRewardData>();
            foreach (var reward in rewards)
            {
                var same = result.Find(x => x.ProductType == reward.ProductType && x.ProductName == reward.ProductName);
                if (same != null)
                {
                    same.Count += reward.Count;
                    continue;
                }

                var card = reward as MailCardRewardData;
                result.Add(card != null
                    ? new MailCardRewardData { ProductType = card.ProductType, ProductName = card.ProductName, Count = card.Count, RandomName = card.RandomName }
                    : new MailRewardData { ProductType = reward.ProductType, ProductName = reward.ProductName, Count = reward.Count });
            }
            return result;
        }

        /// <summary>
        /// By product type in ProductType order, money by its name; equal ones keep their order.
        /// </summary>
        public static IEnumerable<MailRewardData> Sort(IEnumerable<MailRewardData> rewards)
        {
            return rewards.OrderBy(SortOrder);
        }

        private static int SortOrder(MailRewardData reward)
        {
            if (EnumImpl<MoneyType>.HasValue(reward.ProductName))
            {
                return (int)ProductType.Money;
            }
            ProductType type;
            return Enum.TryParse(reward.ProductType, out type) ? (int)type : int.MaxValue;
        }
    }
}
