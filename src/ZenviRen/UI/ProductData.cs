using Melvezo;
using Newtonsoft.Json;
using EvtaRel;

namespace ZenviRen.UI
{
    /// <summary>
    /// One product as the reward slots show it: type, name, count and an optional image.
    /// </summary>
    public class ProductData
    {
        public ProductType Type;
        public string Name;
        public int Count;
        public string Image;

        [JsonConstructor]
        public ProductData(ProductType type, string name, int count, string image = null)
        {
            Type = type;
            Name = name;
            Count = count;
            Image = image;
        }

        /// <summary>
        /// A product name that is a MoneyType value counts as Money, whatever the reward's type
        /// says; any other reward parses its type string.
        /// </summary>
        public ProductData(MailRewardData reward)
            : this(EnumImpl<MoneyType>.HasValue(reward.ProductName) ? ProductType.Money : reward.ProductType.Parse<ProductType>(), reward.ProductName, reward.Count)
        {
        }

        /// <summary>
        /// The product's name as the player reads it: a card's (or a leader's) own name, else the
        /// product's name.
        /// </summary>
        public string GetDisplayName()
        {
            var card = Type == ProductType.Card || Type == ProductType.Leader ? ZenviRen.Data.DB.CardDataRepository.GetCardData(Name) : null;
            return card != null ? ZenviRen.Data.DB.LocalizationDataRepository.TranslateText(card.currentAliasKey) : Name;
        }

        /// <summary>
        /// The display name with the count, "name x count".
        /// </summary>
        public string GetDisplayNameWithCount()
        {
            return GetDisplayName() + " x" + Count;
        }

        /// <summary>
        /// Products sort by type, in ProductType order.
        /// </summary>
        public int GetSortOrder()
        {
            return (int)Type;
        }
    }
}
