/*
 * Fills a random box slot with an icon, a name and, for TimeBonus items, a free-purchase counter
 * or countdown. SetData sets the root state selector and may set freeTimeNext. While that time is
 * still ahead, Update rewrites the free-purchase text every frame with the time left.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using IxmeZa;

namespace ZenviRen.UI.Shop
{
    public class ShopItem_RandomBox : BaseShopItem
    {
        [SceneObject("./")]
        private StateSelector.StateSelector_V3 selector;

        [SceneObject("./ItemIcon")]
        private Image icon;

        [SceneObject("./Text_ProductName")]
        private Text nameText;

        [SceneObject("./Text_FreePurchaseCount")]
        private Text freePurchaseText;

        /// <summary>
        /// This is the time of the next free purchase. It is null until SetData assigns it, and
        /// Update skips all work while it is null.
        /// </summary>
        private SilvervineServerEngine.Timestamp? freeTimeNext;

        private readonly string FreePurchaseTime = "Text/ShopScene/Root/ShopCanvas/ShopItem_CardPack/FreePurchaseTime/FDA1962C";
        private readonly string FreePurchaseCount = "Text/ShopScene/Root/ShopCanvas/ShopItem_CardPack/FreePurchaseCount/869D9480";

        void Update()
        {
            if (freeTimeNext.HasValue)
            {
                var next = freeTimeNext.Value;
                var current = SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC);

                // When the moment has passed, the text is left as last written.
                if (next >= current)
                {
                    var restDate = next - current;

                    string restString;
                    // Only the Hours component is checked. For example, 3h 4m 5s left shows
                    // "03:04:05", and 4m 5s left shows "04:05".
                    if (restDate.Hours > 0)
                        restString = string.Format("{0:d2}:{1:d2}:{2:d2}", restDate.Hours, restDate.Minutes, restDate.Seconds);
                    else
                        restString = string.Format("{0:d2}:{1:d2}", restDate.Minutes, restDate.Seconds);

                    var format = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText(FreePurchaseTime);
                    FontManager.CheckDefaultFont(freePurchaseText).text = string.Format(format, restString);
                }
            }
        }

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            var productdata = data.ShopItemData.GetFirst();
            var shopItemData = data.ShopItemData;
            icon.sprite = BundleResources.Load<Sprite>(productdata.Image);
            nameText.SetTextTranslator(data.ShopItemData.DisplayNameKey);

            // The free-purchase state is on only for TimeBonus items with a positive maximum
            // count. All other items get the off state.
            if (shopItemData.SellingType == Protocol.SellingType.TimeBonus && shopItemData.Count > 0)
            {
                selector.Set("FreePurchaseCountOn");

                var maxCount = shopItemData.Count;
                var count = data.ShopItem.availableCount;
                // With uses left and the TimeBonus flag set, the count against the maximum is
                // shown. With uses left but no flag, a countdown is armed. With none left, the
                // count text is written and then replaced by the countdown while it is still
                // ahead.
                if (count > 0)
                {
                    if (data.TimeBonus)
                    {
                        freePurchaseText.SetTextTranslator(FreePurchaseCount, count, maxCount);
                    }
                    else
                    {
                        freeTimeNext = data.ShopItem.nextAvailableTime;
                    }
                }
                else
                {
                    freePurchaseText.SetTextTranslator(FreePurchaseCount, count, maxCount);
                    freeTimeNext = data.ShopItem.nextAvailableTime;
                }
            }
            else
            {
                selector.Set("FreePurchaseCountOff");
            }
        }
    } // class ShopItem_RandomBox
} // namespace ZenviRen.UI.Shop
