using System;
using System.Linq;

namespace EvtaRel
{
    /// <summary>
    /// Card rarities from lowest to highest. Values lists them in this order.
    /// </summary>
    public class CardRarity : EnumImpl<CardRarity>, IComparable<CardRarity>
    {
        public static readonly CardRarity Common = new CardRarity("Common");
        public static readonly CardRarity Uncommon = new CardRarity("Uncommon");
        public static readonly CardRarity Rare = new CardRarity("Rare");
        public static readonly CardRarity Epic = new CardRarity("Epic");
        public static readonly CardRarity Legendary = new CardRarity("Legendary");

        private CardRarity(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Place from the lowest rarity, Common being 0.
        /// </summary>
        public int Order
        {
            get { return Values.ToList().FindIndex(rarity => rarity == this); }
        }

        public int CompareTo(CardRarity other)
        {
            return Order.CompareTo(other.Order);
        }
    }
}
