/*
 * Wraps one shop item's data and server row and decides once, at construction, whether it can be
 * bought and whether a time bonus is ready. Free items need stock, and free time-bonus items also
 * need their cooldown to have passed; priced time-bonus items are always available.
 */
using ZenviRen.Protocol;

namespace ZenviRen.UI.Shop
{
    public class ShopItemUIData : UnityEngine.Events.UnityEvent
    {
        public readonly ShopItemData ShopItemData;
        public readonly ShopItemRow ShopItem;
        public readonly bool Available;
        public readonly bool TimeBonus;

        public ShopItemUIData(ShopItemData shopItemData, ShopItemRow shopItem)
        {
            ShopItemData = shopItemData;
            ShopItem = shopItem;

            // Example: a free time-bonus item with availableCount 1 and nextAvailableTime an hour
            // ahead gets Available false and TimeBonus false.
            bool isTimeBonusShopItem = shopItemData.SellingType == SellingType.TimeBonus;
            bool moneyTypeIsNone = shopItemData.ShopPriceType == "None";
            bool available = shopItem.availableCount > 0;
            bool timePassed = shopItem.nextAvailableTime <= SilvervineServerEngine.Timestamp.FromDateTime(System.DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC);

            if (moneyTypeIsNone)
            {
                if (isTimeBonusShopItem)
                {
                    Available = available && timePassed;
                }
                else
                {
                    Available = available;
                }
            }
            else
            {
                Available = isTimeBonusShopItem ? true : available;
            }
            TimeBonus = isTimeBonusShopItem && available && timePassed;
            // Under the rules above this starts equal to TimeBonus; the setter lets callers change
            // it later.
            ShowIndicator = TimeBonus && Available;
        }

        public bool ShowIndicator { get; set; }
    }
}
