/*
 * Shows a purchase popup for a shop item that bundles specific cards. An OpenSpecialCardDealPopup
 * message carries the item. Its handler stores the item and reads the player's balance in the
 * item's price currency. It then fills the title, card previews, comment and sub text, and routes
 * the buy button either to an in-game currency purchase or to a store product purchase.
 * UpdataMoney, UpdatePriceDisplay and UpdateJapanButton read the stored item, and the button state
 * compares the money field against the price, so the handler stores the item before calling them.
 * Awake wires the fixed buttons once and hides the object, and closing waits briefly before
 * deactivating it.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.Shop;
using ZenviRen.UI.Modal;
using static ZenviRen.TestingModule;
using ZenviRen.Data;
using static ZenviRen.MoneyModule;
using static ZenviRen.Data.DB;
using static ZenviRen.CardModule;
using DG.Tweening;
using Melvezo;
using ZenviRen.Localization;
using ZenviRen.Sound;
using System.Security.Cryptography;
using NPA;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace ZenviRen.UI.Shop
{
    public partial class SpecialCardDealPopup : BasePopup
    {
        /// <summary>
        /// Message that opens the popup; Data supplies both the item's display settings
        /// (ShopItemData) and the raw parcel rows (ShopItem) that are read to build the card list.
        /// </summary>
        public class OpenSpecialCardDealPopup : MessageBase
        {
            public ShopItemUIData Data { get; set; }
        }
        
        public class CardPackEndCall : MessageBase { }

        [SceneObject("./")]
        StatusSelector selector;

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./MoneyGroup/CostBG/MoneyIcon")]
        StateSelector.StateSelector_V3 moneyIconSelector;

        [SceneObject("./MoneyGroup/Value")]
        Text moneyValueText;

        [SceneObject("./MoneyGroup2/CostBG/MoneyIcon")]
        StateSelector.StateSelector_V3 moneyIcon2Selector;

        [SceneObject("./MoneyGroup2/Value")]
        Text moneyValue2Text;

        [SceneObject("./CloseButton")]
        Button closeButton;

        [SceneObject("./CommentText")]
        Text commentText;

        [SceneObject("./BuyButton")]
        Button buyButton;

        [SceneObject("./InfoButton")]
        Button infoButton;

        [SceneObject("./PriceText")]
        Text priceText;

        [SceneObject("./PriceText/MoneyIcon")]
        StateSelector.StateSelector_V3 priceIconSelector;

        [SceneObject("./TitleText")]
        Text deckNameText;

        [SceneObject("./DeckCardList")]
        Transform cardListRoot;
        /// <summary>
        /// Card preview views collected in Awake; the handler fills them by index from the item's
        /// card rows and hides the rest.
        /// </summary>
        List<CardViewImage> deckCardList;

        [SceneObject("./CardLayout/Deck/SubText")]
        Text subText;

        [SceneObject("./CardLayout/ButtonGroup_PaymentServicesAct/Button_FundSettlementLaw")]
        Button fundSettlementLawButton;

        [SceneObject("./CardLayout/ButtonGroup_PaymentServicesAct/Button_SpecifiedCommercialLaw")]
        Button specifiedCommericalLawButton;

        [SceneObject("./Text_WithdrawalDesc")]
        Button withDrawalDescButton;

        /// <summary>
        /// Balance of the item's price currency, written only by UpdataMoney when its balance query
        /// succeeds, and compared against ShopPrice to decide whether buying is allowed.
        /// </summary>
        int money;
        /// <summary>
        /// Item currently shown; set by the message handler and read by UpdataMoney and the buy
        /// button callback.
        /// </summary>
        ShopItemData shopItemData;

        protected override void Awake()
        {
            base.Awake();

            // Tapping the background and tapping the close button behave the same: the popup
            // closes with the cancel sound.
            bgTrigger.AddListener(delegate
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });

            closeButton.onClick.AddListener(delegate ()
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });

            withDrawalDescButton.onClick.AddListener(delegate ()
            {
                SoundModule.PlayUISound(UISound.Confirm);
                // Opens the withdrawal terms page through NPAccount.ShowWeb with an empty title.
                NPAccount.Instance.ShowWeb(string.Empty, "http://m.service-terms.example/terms/60");
            });

            // GetComponentsInChildren returns only card views that are active at Awake time, in
            // hierarchy order, and that order fixes which slot shows which card.
            deckCardList = new List<CardViewImage>(cardListRoot.GetComponentsInChildren<CardViewImage>());
            foreach (CardViewImage cardViewImage in deckCardList)
            {
                ShowDetailCardPointerHandler showDetailCardPointerHandler = cardViewImage.GetComponent<ShowDetailCardPointerHandler>();
                // Each preview opens the detailed card popup for whatever card it currently shows,
                // using the name and level read from the view at click time, so rebinding the
                // views on each open needs no rewiring here.
                showDetailCardPointerHandler.OnClick = (CardView _cardView) =>
                {
                    CardInfo info = _cardView.GetCardInfo();

                    new ModalModule.OpenDetailCardPopup()
                    {
                        CardData = CardDataRepository.GetCardData(info.CardName),
                        Level = info.Level,
                        SetupUpgrade = true
                    }.Dispatch();
                };
            }

            // Deactivated only after all listeners are attached, so the popup starts hidden until
            // an open message arrives.
            gameObject.SetActive(false);
        }

        [Handler]
        void OnHandle(OpenSpecialCardDealPopup msg)
        {
            // Switches the shared selector to the deck layout and the shown state before opening.
            selector.Set("Deck");
            selector.Set("Show");

            Open();

            // Stored before UpdataMoney runs, because that method reads the field rather than the
            // message.
            shopItemData = msg.Data.ShopItemData;

            UpdataMoney();

            deckNameText.SetTextTranslator(shopItemData.DisplayNameKey);

            List<CardData> cardDataList = new List<CardData>();
            // Each parcel row is a string array whose first entry is its kind and second its name;
            // only "card" rows become previews. Example: rows [card, A], a non-card row, then
            // [card, B] give two previews, A then B.
            foreach (string[] stringList in msg.Data.ShopItem.parcelInput.Data)
            {
                switch (stringList[0])
                {
                    case "card":
                        {
                            CardData cardData = CardDataRepository.GetCardData(stringList[1]);
                            cardDataList.Add(cardData);
                            break;
                        }
                }
            }

            // All previews are hidden first, so slots left over from an earlier item with more
            // cards stay off.
            foreach (CardViewImage card in deckCardList)
            {
                card.SetActive(false);
            }
            for (int i = 0; i < cardDataList.Count; i++)
            {
                // Each preview shows the player's current level of that card, queried one card at
                // a time.
                var getCardLevel = new GetCardLevel()
                {
                    CardName = cardDataList[i].name
                };
                getCardLevel.Query();

                deckCardList[i].SetActive(true);
                deckCardList[i].Set(cardDataList[i], getCardLevel.Level, 0);
            }
            
            // 구매 버튼
            buyButton.onClick.RemoveAllListeners();
            // Listeners were cleared just above so reopening the popup does not stack purchase
            // handlers. With no product id, the click buys msg.Data with in-game currency. With a
            // product id and a local price, it goes through the billing policy check. With a
            // product id but no local price, it dispatches TestingModule's InAppPurchase only when
            // the TestingModule feature value is 0; otherwise nothing is dispatched.
            buyButton.onClick.AddListener(delegate ()
            {
                if (shopItemData.ToyProductId.IsNullOrEmpty())
                {
                    new ShopMessage.BuyShopItem(msg.Data, null, null).Dispatch();
                }
                else
                {
                    if (shopItemData.ToyLocalPrice != null)
                    {
                        new Melvezo.ToyModule.CheckBillingPolicy()
                        {
                            productId = shopItemData.ToyProductId,
                            itemLocalName = shopItemData.Name,
                            itemLocalPrice = shopItemData.ToyLocalPrice
                        }.Dispatch();
                    }
                    else
                    {
                        if ((int)Melvezo.FeatureMatrix.Get("TestingModule") == 0)
                        {
                            new ZenviRen.TestingModule.InAppPurchase()
                            {
                                productId = shopItemData.ToyProductId
                            }.Dispatch();
                        }
                    }
                }

                // On every path the listener removes itself and deactivates the popup directly, so
                // a second tap sends nothing, and the close sequence is not played.
                buyButton.onClick.RemoveAllListeners();
                gameObject.SetActive(false);
            });

            // Comment
            if (!shopItemData.DescriptionKey.IsNullOrEmpty())
            {
                commentText.SetActive(true);
                commentText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
            }
            else
            {
                commentText.SetActive(false);
            }

            //서브 텍스트.
            if (!msg.Data.ShopItemData.SubTextKey.IsNullOrEmpty())
            {
                subText.SetActive(true);
                subText.SetTextTranslator(msg.Data.ShopItemData.SubTextKey);
            }
            else
            {
                subText.SetActive(false);
            }

            // 돈 부족?
            if (!shopItemData.ToyProductId.IsNullOrEmpty())
            {
                // Store-product purchases do not depend on in-game balance, so the button is
                // enabled.
                UpdateButtonState(true);
            }
            else
            {
                int? shopPrice = shopItemData.ShopPrice;
                // A missing price disables buying; otherwise the balance is compared to the price.
                // Example: balance 250 against price 300 gives false, so the button is disabled
                // and the price turns red.
                UpdateButtonState(shopPrice.HasValue && (money >= shopPrice.GetValueOrDefault()));
            }

            // Runs after UpdataMoney, so the icon states it picks replace the ones UpdataMoney
            // set.
            UpdatePriceDisplay(shopItemData);
            UpdateJapanButton(shopItemData);
        }

        public override Tween GetOpenSequence()
        {
            // Returns an empty sequence, so opening has no animation.
            Sequence seq = DOTween.Sequence();
            return seq;
        }

        public override Tween GetCloseSequence()
        {
            // Unity's overloaded null check also catches a destroyed object, in which case there
            // is nothing to animate.
            if (gameObject == null)
            {
                return null;
            }

            Sequence seq = DOTween.Sequence();

            // After 0.2 seconds the info button is hidden and stripped of its listeners, and the
            // popup is deactivated.
            seq.InsertCallback(0.2f, delegate ()
            {
                infoButton.SetActive(false);

                infoButton.onClick.RemoveAllListeners();
                gameObject.SetActive(false);
            });

            return seq;
        }

        /// <summary>
        /// Reads the player's balance in the item's price currency and shows it. Store-product
        /// items and items whose price type is "None" have no in-game cost, so the method returns
        /// early and leaves money and the balance text untouched. A failed query also changes
        /// nothing.
        /// </summary>
        private void UpdataMoney()
        {
            if (!shopItemData.ToyProductId.IsNullOrEmpty())
            {
                return;
            }

            if (shopItemData.ShopPriceType == "None")
            {
                return;
            }

            string moneyType = shopItemData.ShopPriceType;

            var moneyQuery = new GetMoneyQuery(moneyType);
            if (moneyQuery.Query())
            {
                money = moneyQuery.Money;
                moneyValueText.CheckDefaultFont().text = ValueTextUpdater.GetLocaleValue(money);

                if (shopItemData != null)
                {
                    if (shopItemData.ShopPrice.HasValue)
                    {
                        int? shopPrice = shopItemData.ShopPrice;
                        // Same rule as in the handler: buying is enabled only when the balance
                        // reaches the price.
                        UpdateButtonState(shopPrice.HasValue && (money >= shopPrice.GetValueOrDefault()));
                    }
                }

                // The currency name doubles as the icon state for both the balance icon and the
                // price icon.
                moneyIconSelector.Set(moneyType);
                priceIconSelector.Set(moneyType);
            }
        }

        /// <summary>
        /// Fills the price label, currency icons, an optional second balance, the buy label and the
        /// withdrawal notice. The parameter hides the field of the same name but refers to the same
        /// item when called from the handler.
        /// </summary>
        private void UpdatePriceDisplay(ShopItemData shopItemData)
        {
            // 가격.
            if (!shopItemData.ToyLocalPrice.IsNullOrEmpty())
            {
                // A store local price string takes precedence; otherwise the in-game price is
                // printed. An item with no price gets an empty label, because a null int? formats
                // as an empty string.
                priceText.CheckDefaultFont().text = shopItemData.ToyLocalPrice;
            }
            else
            {
                priceText.CheckDefaultFont().text = shopItemData.ShopPrice.ToString();
            }

            // Default layout before the checks below: the main balance icon and its background are
            // on and the second balance is off.
            moneyIcon.SetActive(true);
            moneyIcon2.SetActive(false);
            moneyIconBG.SetActive(true);

            // Listed in-game currencies use their own icon state; USD, KRW and every other value
            // fall back to the Cash state.
            switch (shopItemData.ShopPriceType)
            {
                case "Gold":
                case "Gem":
                case "SpecialMission":
                case "Operation":
                case "InstantCompleteTicket":
                case "CommonParticle":
				case "UncommonParticle":
				case "RareParticle":
				case "EpicParticle":
				case "Arena":
				case "RChallenge":
                    moneyIconSelector.Set(shopItemData.ShopPriceType);
                    priceIconSelector.Set(shopItemData.ShopPriceType);
                    break;
                case "USD":
                case "KRW":
                    moneyIconSelector.Set("Cash");
                    priceIconSelector.Set("Cash");
                    break;
                default:
                    moneyIconSelector.Set("Cash");
                    priceIconSelector.Set("Cash");
                    break;
            }

            // When the item's first product is a currency other than the one it costs, the
            // player's balance of that currency is also shown in the second money group, and the
            // first group's background is hidden. Example: an item costing Gem whose first product
            // is Money named Gold shows the Gold balance as well.
            ProductData firstProduct = shopItemData.GetFirst();
            if (firstProduct.Type == ProductType.Money &&
                shopItemData.ShopPriceType != firstProduct.Name)
            {
                var query = new GetMoneyQuery(firstProduct.Name);
                if (query.Query())
                {
                    moneyIcon2.SetActive(true);
                    moneyIcon2Selector.Set(firstProduct.Name);
                    moneyValue2Text.CheckDefaultFont().text = query.Money.ToString();

                    moneyIconBG.SetActive(false);
                }
            }

            // 구매 버튼 react 텍스트. ShopItem이'0'.
            int? price = shopItemData.ShopPrice;
            // Only a price of exactly 0 switches the button to the receive label; a missing price
            // keeps the buy label.
            if (price.GetValueOrDefault() == 0 && (price.HasValue))
            {
                buyButton.gameObject.FindChildByName<Text>("Text").SetTextTranslator("Text/Tutorial/Popup/RECEIVE");
            }
            else
            {
                buyButton.gameObject.FindChildByName<Text>("Text").SetTextTranslator("Text/ShopScene/Root/PopupCanvas/ShopDetailCardPopup/Root/BuyButton/Button/Text/00010666");
            }

            // The withdrawal notice is hidden by default and is reconsidered below only for items
            // without in-game cost.
            selector.Set("HiddenWithdrawalDesc");

            // 판매 금액 텍스트. 캐시 결제일 때는 숨김.
            if (!shopItemData.ToyProductId.IsNullOrEmpty() || shopItemData.ShopPriceType == "None")
            {
                moneyIcon.SetActive(false);
                moneyIcon2.SetActive(false);
                moneyIconBG.SetActive(false);

                // On a device whose system language is Korean while the game is set to another
                // language, the won sign in the price text is replaced by KRW.
                if (UnityEngine.Application.systemLanguage == SystemLanguage.Korean)
                {
                    if (LocalizationDataRepository.TargetLanguage != Language.Korean)
                    {
                        priceText.CheckDefaultFont().text = priceText.text.Replace("₩", "KRW");
                    }
                }

                // 재지급이 아닌 경우. Description only. IAP 결제,  Currency(ShopPriceType 포함)가 없는 경우.
                selector.Set(ShopHelper.IsKorea() ? "ShowWithdrawalDesc" : "HiddenWithdrawalDesc");
            }
        }

        /// <summary>
        /// Enables the buy button with a white price, or disables it with a red price; callers pass
        /// whether the item can be bought.
        /// </summary>
        private void UpdateButtonState(bool availableCondition)
        {
            if (availableCondition)
            {
                buyButton.interactable = true;
                priceText.color = Color.white;
            }
            else
            {
                buyButton.interactable = false;
                priceText.color = Color.red;
            }
        }

        /// <summary>
        /// Shows the payment-law notice buttons only in Japan, each one only when the item flags
        /// it. Listeners are cleared before being added, so repeated opens keep one handler per
        /// button. Outside Japan, both buttons are hidden and cleared.
        /// </summary>
        private void UpdateJapanButton(ShopItemData shopItemData)
        {
            bool isJapan = ShopHelper.IsJapan();

            if (isJapan)
            {
                payermentServiceAct.SetActive(true);

                // 資金決済法
                if (shopItemData.FundSettlementLaw())
                {
                    fundSettlementLawButton.SetActive(true);
                    fundSettlementLawButton.onClick.RemoveAllListeners();
                    fundSettlementLawButton.onClick.AddListener(() =>
                    {
                        Debug.LogWarning("fundSettlementLawButton");

                        new Melvezo.ToyModule.ShowWebPage()
                        {
                            pageTitle = "資金決済法に基づく情報提供",
                            pageUrl = "https://m.service-terms.example/terms/402"
                        }.Dispatch();
                    });
                }
                else
                {
                    fundSettlementLawButton.SetActive(false);
                    fundSettlementLawButton.onClick.RemoveAllListeners();
                }

                // 特定商取引
                if (shopItemData.SpecifiedCommercialLaw())
                {
                    specifiedCommericalLawButton.SetActive(true);
                    specifiedCommericalLawButton.onClick.RemoveAllListeners();
                    specifiedCommericalLawButton.onClick.AddListener(() =>
                    {
                        // Android and iOS builds open different pages; on any other platform the
                        // URL stays empty.
                        string url = string.Empty;

                        if (UnityPlatform.IsForAndroid)
                        {
                            url = "https://m.service-terms.example/terms/403";
                        }
                        else if (UnityPlatform.IsForIOS)
                        {
                            url = "https://m.service-terms.example/terms/404";
                        }

                        Debug.LogWarning("specifiedCommericalLawButton");

                        new Melvezo.ToyModule.ShowWebPage()
                        {
                            pageTitle = "特定商取引に基づく表記",
                            pageUrl = url
                        }.Dispatch();
                    });
                }
                else
                {
                    specifiedCommericalLawButton.SetActive(false);
                    specifiedCommericalLawButton.onClick.RemoveAllListeners();
                }
            }
            else
            {
                payermentServiceAct.SetActive(false);
                fundSettlementLawButton.onClick.RemoveAllListeners();
                fundSettlementLawButton.SetActive(false);
                specifiedCommericalLawButton.onClick.RemoveAllListeners();
                specifiedCommericalLawButton.SetActive(false);
            }
        }
    }
}
