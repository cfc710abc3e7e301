/*
 * Fills a random box slot that can show a free-purchase counter or countdown, a featured pickup
 * card and an end date. SetData chooses between a count text and a countdown by setting
 * freeTimeNext. While that time is still ahead, Update rewrites the free-purchase text every frame
 * with the time left.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using IxmeZa;

namespace ZenviRen.UI.Shop
{
    public class ShopItem_EventRandomBox : BaseShopItem
    {
        [SceneObject("./ItemIcon")]
        private Image icon;

        [SceneObject("./Text_ProductName")]
        private Text nameText;

        [SceneObject("./Text_FreePurchaseCount")]
        private Text freePurchaseText;

        [SceneObject("./CARD_Compact_RT")]
        CardView cardView = default(CardView);

        [SceneObject("./Text_EndTime")]
        private Text endTimeText;

        /// <summary>
        /// This is the time of the next free purchase. It stays null until SetData assigns it, and
        /// Update does nothing while it is null.
        /// </summary>
        private SilvervineServerEngine.Timestamp? freeTimeNext;

        /// <summary>
        /// These are localization keys: the first is a template that receives the formatted time
        /// left, and the second receives the current and maximum free counts.
        /// </summary>
        private readonly string FreePurchaseTime = "Text/ShopScene/Root/ShopCanvas/ShopItem_CardPack/FreePurchaseTime/FDA1962C";
        private readonly string FreePurchaseCount = "Text/ShopScene/Root/ShopCanvas/ShopItem_CardPack/FreePurchaseCount/869D9480";

        void Update()
        {
            if (freeTimeNext.HasValue)
            {
                var next = freeTimeNext.Value;
                var current = SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC);

                // Once the moment passes, Update stops writing, and the text keeps whatever it
                // last showed.
                if (next >= current)
                {
                    var restDate = next - current;

                    string restString;
                    // For example, 1h 2m 3s left gives "01:02:03", and 4m 5s left gives "04:05".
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
            icon.sprite = BundleResources.Load<Sprite>(productdata.Image);
            nameText.SetTextTranslator(data.ShopItemData.DisplayNameKey);

            var shopItemData = data.ShopItemData;
            // The free-purchase text is shown only for TimeBonus items that have a positive
            // maximum count.
            if (shopItemData.SellingType == Protocol.SellingType.TimeBonus && shopItemData.Count > 0)
            {
                freePurchaseText.gameObject.SetActive(true);

                var maxCount = shopItemData.Count;
                var count = data.ShopItem.availableCount;
                // With uses left and the TimeBonus flag set, the text shows the count against the
                // maximum. With uses left but no flag, a countdown runs. With none left, the count
                // text is set but is replaced on the next frame while the countdown is still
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
                freePurchaseText.gameObject.SetActive(false);
            }

            // The card view stays hidden unless the random box data lists at least one pickup
            // card.
            cardView.SetActive(false);

            var randomBoxData = Data.DB.RandomBoxDataRepository.GetRandomBoxData(shopItemData.Name);

            if (randomBoxData != null)
            {
                // Pickup 데이터는 이미지를 보여 줘야 해.
                var pickupCardNameList = randomBoxData.GetPickupCardNameList();

                if (pickupCardNameList.Count > 0)
                {
                    // Only the first pickup card is shown, at the level the card module reports
                    // for the player.
                    var cardName = pickupCardNameList.First();
                    var cardLevel = new CardModule.GetCardLevel
                    {
                        CardName = cardName
                    };
                    cardLevel.Query();

                    var level = cardLevel.Level;
                    var cardData = Data.DB.CardDataRepository.GetCardData(pickupCardNameList.First());

                    cardView.Set(cardData, level);
                    cardView.SetActive(true);
                }
                
                // DateTime.MaxValue marks an item with no end date, so the end time text is
                // hidden.
                if(shopItemData.EndDate != DateTime.MaxValue)
                {
                    var date = shopItemData.EndDate.ToLocalTime();
                    endTimeText.SetActive(true);
                    // The end time uses a 12-hour clock: hour 0 gives 12 AM, 12 gives 12 PM, and
                    // 15 gives 3 PM.
                    endTimeText.SetTextTranslator("Text/Shop/CardsPackEndTime", date.Year, date.Month, date.Day, (date.Hour % 12 == 0) ? 12 : date.Hour % 12, (date.Hour < 12) ? "AM" : "PM");
                }
                else
                {
                    endTimeText.SetActive(false);
                }
            }
        }
    }
}
