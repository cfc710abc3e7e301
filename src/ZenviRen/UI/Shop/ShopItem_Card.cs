/*
 * Fills one card slot in the shop. It reads the card name and amount text from the item's "card"
 * parcel row, then looks up the card data and the player's owned level and spare copies. From
 * these it draws an upgrade gauge. Clicking refreshes the shop first and opens the card detail
 * popup only if that refresh query succeeds.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen.UI.Shop
{
    public class ShopItem_Card : BaseShopItem
    {
        [SceneObject("./CARD_Hand_RT")]
        CardView cardView = default(CardView);

        [SceneObject("./CardLevelupGauge")]
        private StatusSelector upgradeSelector;

        [SceneObject("./CardLevelupGauge")]
        private MVProgressBar progressBar;

        [SceneObject("./Text_Gauge")]
        private Text progressText;

        [SceneObject("./Text_Amount")]
        private Text amountText;

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            // The parcel row is read by position: entry 0 is the type tag matched here, entry 1 is
            // the card name, and entry 2 is the amount shown as text.
            var parcel = data.ShopItem.parcelInput.Data.FirstOrDefault(x => x[0] == "card");
            var cardName = parcel[1];
            var amountString = parcel[2];

            var dataRepo = ZenviRen.Data.DB.CardDataRepository.GetCardData(cardName);

            // These defaults describe a card the player does not hold: level 1, no spare copies,
            // and the level-1 requirement for its rarity.
            int level = 1;
            int extra = 0;
            int requiredCound = Data.DB.CardLevelUpRepository.GetRequiredCount(dataRepo.rarity, level);

            var cardModule = GameSystem.FindModule<CardModule>();
            if (cardModule != null)
            {
                var humanCardInfo = cardModule.GetCard(cardName);
                if (humanCardInfo != null)
                {
                    level = humanCardInfo.level;
                    extra = humanCardInfo.extra;

                    // The requirement depends on both rarity and level, so it is looked up again
                    // for the owned level.
                    requiredCound = Data.DB.CardLevelUpRepository.GetRequiredCount(dataRepo.rarity, level);

                    // extra를 1개 보유한 상태에서 다음 레벨업을 하려면 X개의 카드가 더 필요한 상황이므로, 이것을 맞추기 위해 +1
                    if (level == 1)
                    {
                        // Both numbers shift by one, so the comparison with the requirement is
                        // unchanged. For example, extra 1 and required 3 display as 2/4, and the
                        // gauge is complete exactly when the stored extra reaches the stored
                        // requirement.
                        extra++;
                        requiredCound++;
                    }
                }
            }

            cardView.IsGrayscale = !data.Available; // 요구사항 반영. 카드를 구매할 수 없으면 못 구매하게 만듦.

            // After the level-1 increment above, an owned level-1 card with a non-negative stored
            // extra has extra of at least 1. In practice this branch is the not-held default.
            if(level == 1 && extra == 0)
            {
                upgradeSelector.Set("UnUpgradeable");
                upgradeSelector.Set("HideGaugeText");

                FontManager.CheckDefaultFont(progressText).text =
                    ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/NotHolding");

                progressBar.Value = 0f;
            }
            else if (requiredCound > 1)
            {
                // Spare copies at or above the requirement select "Complete". For example, 6 of 5
                // shows "6/5", and the bar value set below is 1.2.
                upgradeSelector.Set(extra >= requiredCound ? "Complete" : "Progress");
                upgradeSelector.Set("ShowGaugeText");

                FontManager.CheckDefaultFont(progressText).text = $"{extra}/{requiredCound}";
                progressBar.Value = (float)extra / (float)requiredCound;
            }
            else
            {
                // With a requirement of 1 or less, no progress ratio is drawn. The text shows "+3"
                // for 3 spares or "0" for none, and the bar gets the raw count.
                upgradeSelector.Set("UnUpgradeable");
                upgradeSelector.Set("ShowGaugeText");

                FontManager.CheckDefaultFont(progressText).text = $"{(extra <= 0 ? string.Empty : "+")}{extra}";
                progressBar.Value = extra;
            }

            cardView.Set(dataRepo, level);

            // The card view's own detail pointer handler is switched off, so a click on this item
            // is handled by OnClick below.
            cardView.GetComponent<ShowDetailCardPointerHandler>().enabled = false;
            // The product name label is looked up by child name and is bound to the card's alias
            // key only when the label exists.
            var productName = transform.FindChildByName<Text>("Text_ProductName");
            if (productName != null)
                productName.SetTextTranslator(dataRepo.currentAliasKey);


            FontManager.CheckDefaultFont(amountText).text = amountString;
        }

        protected override void OnClick()
        {
            var queryRefresh = new ShopSceneModule.RefreshQuery(data.ShopItemData.ShopName);
            // If the refresh query fails, no popup opens.
            if (queryRefresh.Query() == false)
                return;

            // The popup receives the item data and a start position computed from this item's
            // transform.
            var refreshMessage = new ShopMessage.ShowShopDetailCardPopup
            {
                Data = data,
                StartPosition = transform.TransformPoint(transform.position)
            };
            refreshMessage.Dispatch();
        }
    }
}
