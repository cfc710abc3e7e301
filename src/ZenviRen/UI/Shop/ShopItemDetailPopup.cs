/*
 * Drives a shop popup that shows the details of one shop item and lets the player buy or claim it.
 * Each message handler in the Handler region picks a layout (card, deck, currency box,
 * subscription, special offer) and records it in the type field before calling Open, because the
 * open tween reads that field. Each handler then runs the same sequence: InitializeValue stores
 * the item, UpdataMoney reads the player's balance, and the layout is filled in.
 * UpdateButtonState, UpdateJapanButton and UpdatePriceDisplay then set the buy button, the
 * legal-notice buttons and the price text. The buy listener is replaced on every open, and it
 * closes the popup immediately after dispatching the purchase message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using static Melvezo.ToyModule;
using IxmeZa;
using NPA;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Shop
{
    public partial class ShopItemDetailPopup : BasePopup
    {
        /// <summary>
        /// Empty message type with no members of its own here; it carries no data beyond what
        /// MessageBase provides.
        /// </summary>
        public class CardPackEndCall : MessageBase
        {
        }
        /// <summary>
        /// Layout chosen by the current handler; its name is passed to the root selector, and
        /// GetOpenSequence switches on it. The money and subscription handlers both use Etc.
        /// </summary>
        public enum Type
        {
            Card,
            Deck,
            SpecialOffers,
            Etc,
        }
        /// <summary>
        /// Root selector of the popup; each handler sets the layout state, then "Show", and
        /// UpdatePriceDisplay sets the withdrawal-description state on it.
        /// </summary>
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
        [SceneObject("./CARD_Detail")]
        CardViewLayout card;
        [SceneObject("./CardCountText")]
        Text countText;
        [SceneObject("./CommentText")]
        Text commentText;
        [SceneObject("./BuyButton")]
        Button buyButton;
        [SceneObject("./InfoButton")]
        Button infoButton;
        /// <summary>
        /// The same UpgradeGauge object is bound twice: once as a progress bar for the fill value,
        /// and again below as a selector for the gauge and text states.
        /// </summary>
        [SceneObject("./UpgradeGauge")]
        MVProgressBar progressBar;
        [SceneObject("./UpgradeGauge")]
        StatusSelector upgradeSelector;
        [SceneObject("./UpgradeGauge/Text")]
        Text upgradeCountText;
        [SceneObject("./PriceText")]
        Text priceText;
        [SceneObject("./PriceText/MoneyIcon")]
        StateSelector.StateSelector_V3 priceIconSelector;
        [SceneObject("./BoxImage")]
        Image boxImage;
        [SceneObject("./BoxNameText")]
        Text boxNameText;
        [SceneObject("./TitleText")]
        Text deckNameText;
        [SceneObject("./DeckCardList")]
        Transform cardListRoot;
        [SceneObject("./FlowText")]
        FlowText flowText;
        [SceneObject("./Root/BackGroup")]
        StatusSelector backGroupStatusSelector;
        [SceneObject("./BoxGroup/BoxNumberText")]
        Text productCountText;
        [SceneObject("./BoxGroup/BoxBonusNumberText")]
        Text bonusProductCountText;
        [SceneObject("./CardLayout/Text_FreePurchaseCount")]
        Text freePurchaseText;
        /// <summary>
        /// Localization key whose translation is a format string; Update inserts the remaining
        /// free-purchase time into it as argument {0}.
        /// </summary>
        readonly string FreePurchaseTime = "Text/ShopScene/Root/ShopCanvas/ShopItem_CardPack/FreePurchaseTime/FDA1962C";
        [SceneObject("./CardLayout/Deck/SubText")]
        Text subText;
        [SceneObject("./SpecialOffersGroup/BoxNameText")]
        Text spOffersNameText;
        [SceneObject("./SpecialOffersGroup/SubText")]
        Text spOffersSubText;
        [SceneObject("./SpecialOffersGroup/ProductGroup")]
        Transform spOffersProductGroup;
        [SceneObject("./CardLayout/ButtonGroup_PaymentServicesAct/Button_FundSettlementLaw")]
        Button fundSettlementLawButton;
        [SceneObject("./CardLayout/ButtonGroup_PaymentServicesAct/Button_SpecifiedCommercialLaw")]
        Button specifiedCommericalLawButton;
        [SceneObject("./Text_WithdrawalDesc")]
        Button withDrawalDescButton;

        /// <summary>
        /// Last balance read by UpdataMoney in the item's price currency. It is only overwritten
        /// when UpdataMoney gets past its early returns, so for store or "None"-priced items it
        /// keeps the value from an earlier open.
        /// </summary>
        int money;
        /// <summary>
        /// Item currently shown, set by InitializeValue on every open. The buy listeners read this
        /// field when clicked, not the message captured at open time.
        /// </summary>
        ShopItemData shopItemData;
        /// <summary>
        /// Deck card slots cached once in Awake and reused by the deck handler and by the
        /// GetShopItemCardViewImage query.
        /// </summary>
        List<CardViewImage> deckCardList;

        /// <summary>
        /// Current layout; it must be set before Open because GetOpenSequence reads it to choose
        /// the tween.
        /// </summary>
        [Sirenix.OdinInspector.ShowInInspector]
        Type type;
        /// <summary>
        /// When this has a value, Update rewrites the free-purchase countdown every frame until
        /// that moment passes.
        /// </summary>
        Timestamp? freeTimeNext;
#pragma warning disable
        /// <summary>
        /// Label of the handler that last opened the popup, exposed in the inspector; the shown
        /// code only assigns it.
        /// </summary>
        [Sirenix.OdinInspector.ShowInInspector]
        string popupType;
#pragma warning restore

        /// <summary>
        /// Wires the close paths and info links, caches the card slots, and leaves the popup
        /// inactive until a handler opens it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // Tapping the background and the close button behave the same way: close, then play
            // the cancel sound.
            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });
            closeButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });
            // Opens a fixed terms page in the account web view with an empty title.
            withDrawalDescButton.onClick.AddListener((() =>
            {
                SoundModule.PlayUISound(UISound.Confirm);
                NPAccount.Instance.ShowWeb(string.Empty, "http://m.publisher.example/terms/60");
            }));
            // GetComponentsInChildren without includeInactive only collects slots whose objects
            // are active at this moment. The deck handler can therefore only fill the slots found
            // here.
            deckCardList = new List<CardViewImage>(cardListRoot.GetComponentsInChildren<CardViewImage>());

            // Each special-offer card view opens the card detail popup, with upgrade info, for the
            // card it currently shows. The card is read at click time, so it reflects whatever the
            // special-offer handler last set.
            foreach (var spOffersCard in spOffersProductGroup.GetComponentsInChildren<CardView>())
            {
                var cardButton = spOffersCard.GetComponent<ShowDetailCardPointerHandler>();
                // Replaces any earlier click handler on the pointer handler rather than adding to
                // it.
                cardButton.OnClick = _cardView =>
                {
                    var cardInfo = _cardView.GetCardInfo();
                    var popupMessage = new ModalModule.OpenDetailCardPopup
                    {
                        CardData = CardDataRepository.GetCardData(cardInfo.CardName),
                        Level = cardInfo.Level,
                        SetupUpgrade = true,
                    };
                    popupMessage.Dispatch();
                };
            }

            // Starts hidden; Open in a handler makes the popup visible.
            gameObject.SetActive(false);
            // Whatever way the popup closes, the music goes back to the menu playlist.
            this.OnClose += () =>
            {
                SoundModule.ReturnToMenuPlaylist();
            };
        }

        /// <summary>
        /// Refreshes the free-purchase countdown text while freeTimeNext is set.
        /// </summary>
        private void Update()
        {
            if (freeTimeNext != null)
            {
                var timeNow = SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
                var next = freeTimeNext.Value;

                // Once the target time has passed, the text stops updating and keeps its last
                // value.
                if (next >= timeNow)
                {
                    var restTime = next - timeNow;
                    string textString;
                    // Hours are shown only when at least one is left. For example, 1 h 5 min 9 s
                    // gives "01:05:09", while 4 min 7 s gives "04:07".
                    if (restTime.Hours > 0)
                    {
                        textString = string.Format("{0:d2}:{1:d2}:{2:d2}", restTime.Hours, restTime.Minutes, restTime.Seconds);
                    }
                    else
                    {
                        textString = string.Format("{0:d2}:{1:d2}", restTime.Minutes, restTime.Seconds);

                    }
                    // The translated string supplies the surrounding words, and the formatted time
                    // goes into its first placeholder.
                    var defaultString = LocalizationDataRepository.TranslateText(FreePurchaseTime);
                    FontManager.CheckDefaultFont(freePurchaseText).text = string.Format(defaultString, textString);
                }
            }
        }

        /// <summary>
        /// Stores the item so that later steps and the buy listener read the same data.
        /// </summary>
        void InitializeValue(ShopItemUIData data)
        {
            shopItemData = data.ShopItemData;
        }

        /// <summary>
        /// Reads the balance for the item's price currency, shows it, and enables the buy button
        /// when the balance covers ShopPrice.
        /// </summary>
        void UpdataMoney()
        {
            // Store products are paid through billing rather than an in-game currency, so there is
            // no balance to read.
            if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
            {
                return;
            }

            // A "None" price type has no currency to query either.
            if (shopItemData.ShopPriceType == "None")
            {
                return;
            }

            var moneyType = shopItemData.ShopPriceType;

            var query = new MoneyModule.GetMoneyQuery(moneyType);
            if (query.Query() == false)
            {
                return;
            }

            // This is the only assignment to money; the handlers rely on it for their later
            // affordability check.
            this.money = query.Money;
            FontManager.CheckDefaultFont(moneyValueText).text = ValueTextUpdater.GetLocaleValue(this.money);
            // The handlers redo this check later with the free-bonus case included, so the button
            // state set here can be overwritten.
            if (shopItemData != null)
            {
                if (shopItemData.ShopPrice != null)
                    UpdateButtonState((int) this.money >= shopItemData.ShopPrice);
            }
            // UpdatePriceDisplay later sets these icons again from the price type, so its choice
            // is the one that lasts.
            moneyIconSelector.Set(moneyType);
            priceIconSelector.Set(moneyType);
        }

        /// <summary>
        /// Sets the price text, currency icons, second balance, buy button label and withdrawal
        /// notice from the item's price fields.
        /// </summary>
        private void UpdatePriceDisplay(ShopItemData shopItemData, bool isFree)
        {
            freePurchaseText.SetActive(false);
            // The price is hidden only for a non-free item with no local store price and a
            // ShopPrice of exactly 0, which is an item the player simply receives. A free-bonus
            // item keeps the price visible.
            if(isFree == false && shopItemData.ToyLocalPrice.IsNullOrEmpty() && shopItemData.ShopPrice == 0)
            {
                priceText.SetActive(false);
            }
            else
            {
                priceText.SetActive(true);
            }
           
            // A store-localized price string takes priority over the numeric ShopPrice. A null
            // ShopPrice turns into an empty string through Nullable.ToString.
            if (shopItemData.ToyLocalPrice.IsNullOrEmpty() == false)
            {
                FontManager.CheckDefaultFont(priceText).text = shopItemData.ToyLocalPrice;
            }
            else
            {
                FontManager.CheckDefaultFont(priceText).text = shopItemData.ShopPrice.ToString();
            }

            // Resets the icon layout to one balance with its background before the checks below
            // may change it.
            moneyIcon.SetActive(true);
            moneyIcon2.SetActive(false);
            moneyIconBG.SetActive(true);
            // In-game currencies map to an icon state of the same name. Real-money codes and any
            // unknown type fall back to the "Cash" state.
            switch(shopItemData.ShopPriceType)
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
            // When the item sells a currency other than the one it costs, the player's current
            // amount of that currency is shown as a second balance.
            var first = shopItemData.GetFirst();
            // For example, an item that gives Gold and costs Gem shows the Gold balance next to
            // the Gem price. When the price currency equals the product, nothing extra is shown.
            if (first.Type == ProductType.Money && shopItemData.ShopPriceType != first.Name)
            {
                var moneyQuery = new MoneyModule.GetMoneyQuery(first.Name);
                if (moneyQuery.Query())
                {
                    moneyIcon2.SetActive(true);
                    moneyIcon2Selector.Set(first.Name);
                    FontManager.CheckDefaultFont(moneyValue2Text).text = moneyQuery.Money.ToString();
                    moneyIconBG.SetActive(false);
                }
            }
            // Uses the same zero-price rule as above to label the button "receive" instead of
            // "buy".
            if (isFree == false && shopItemData.ShopPrice == 0 && shopItemData.ToyLocalPrice.IsNullOrEmpty())
            {
                buyButton.gameObject.FindChildByName<Text>("Text").SetTextTranslator("Text/Tutorial/Popup/RECEIVE");
            }
            else
            {
                buyButton.gameObject.FindChildByName<Text>("Text").SetTextTranslator("Text/ShopScene/Root/PopupCanvas/ShopDetailCardPopup/Root/BuyButton/Button/Text/00010666");
            }

            // Store and "None"-priced items show no balance at all, so every money icon is hidden.
            if (shopItemData.ToyProductId.IsNullOrEmpty() == false || shopItemData.ShopPriceType == "None")
            {
                moneyIcon.SetActive(false);
                moneyIcon2.SetActive(false);
                moneyIconBG.SetActive(false);
                // A Korean device showing another language gets the won sign replaced with the
                // text "KRW", so the currency stays readable in that language.
                if (Application.systemLanguage == SystemLanguage.Korean && LocalizationDataRepository.TargetLanguage != Language.Korean)
                {
                    FontManager.CheckDefaultFont(priceText).text = priceText.text.Replace("₩", "KRW");
                }
                // The withdrawal description appears only in Korea, and only for items that are
                // not free.
                selector.Set(ShopHelper.IsKorea() && isFree == false ? "ShowWithdrawalDescOn" : "HiddenWithdrawalDesc");
            }
            else
            {
                selector.Set("HiddenWithdrawalDesc");
            }
        }

        /// <summary>
        /// Enables or disables purchase and colors the price white or red to match.
        /// </summary>
        private void UpdateButtonState(bool availableCondition)
        {
            if (availableCondition)
            {
                buyButton.interactable = true;
                priceText.color = Color.white;// 맥 내에 명시된 흰색은 (255,255,255,255);
            }
            else
            {
                buyButton.interactable = false;
                priceText.color = Color.red;
            }
        }

        /// <summary>
        /// Shows the two Japanese legal-notice buttons only in Japan and only when the item
        /// requires each notice. Listeners are cleared before being added, so repeated opens never
        /// stack click handlers.
        /// </summary>
        private void UpdateJapanButton(ShopItemData shopItemData)
        {
            var isJapan = ShopHelper.IsJapan();

            // The container for the legal buttons follows the region check, and each button inside
            // also follows its own item flag.
            if (isJapan)
            {
                payermentServiceAct.SetActive(true);
                if (shopItemData.FundSettlementLaw())
                {
                    fundSettlementLawButton.SetActive(true);
                    fundSettlementLawButton.onClick.RemoveAllListeners();
                    fundSettlementLawButton.onClick.AddListener(fundSettlementLawButtonOnClick);
                }
                else
                {
                    fundSettlementLawButton.SetActive(false);
                    fundSettlementLawButton.onClick.RemoveAllListeners();
                }

                if (shopItemData.SpecifiedCommercialLaw())
                {
                    specifiedCommericalLawButton.SetActive(true);
                    specifiedCommericalLawButton.onClick.RemoveAllListeners();
                    specifiedCommericalLawButton.onClick.AddListener(specifiedCommericalLawButtonOnClick);
                }
                else
                {
                    specifiedCommericalLawButton.SetActive(false);
                    specifiedCommericalLawButton.onClick.RemoveAllListeners();
                }
            }
            else
            {
                // Outside Japan the container and both buttons are hidden, and their listeners are
                // removed.
                payermentServiceAct.SetActive(false);
                fundSettlementLawButton.onClick.RemoveAllListeners();
                fundSettlementLawButton.SetActive(false);
                specifiedCommericalLawButton.onClick.RemoveAllListeners();
                specifiedCommericalLawButton.SetActive(false);
            }
        }

        /// <summary>
        /// Opens the fund-settlement notice page in the in-game web view with a fixed Japanese
        /// title.
        /// </summary>
        static void fundSettlementLawButtonOnClick()
        {
            Debug.LogWarning("fundSettlementLawButton");
            new ShowWebPage
            {
                pageTitle = "資金決済法に基づく情報提供",
                pageUrl = "https://m.publisher.example/terms/402",
            }.Dispatch();
        }

        /// <summary>
        /// Picks the commercial-transactions notice page by build platform. On any platform other
        /// than Android or iOS the URL stays empty.
        /// </summary>
        static void specifiedCommericalLawButtonOnClick()
        {
            var pageUrl = string.Empty;
            if (UnityPlatform.IsForAndroid)
            {
                pageUrl = "https://m.publisher.example/terms/403";
            }
            else if (UnityPlatform.IsForIOS)
            {
                pageUrl = "https://m.publisher.example/terms/404";
            }
            Debug.LogWarning("specifiedCommericalLawButton");
            new ShowWebPage
            {
                pageTitle = "特定商取引に基づく表記",
                pageUrl = pageUrl,
            }.Dispatch();
        }
        #region Handler

        
        /// <summary>
        /// Opens the single-card layout. It shows the card, the owned-count gauge, the description
        /// and the price, and the buy button dispatches BuyShopItem.
        /// </summary>
        [Melvezo.Handler]
        void Handler(ShopMessage.ShowShopDetailCardPopup msg)
        {
            // type must be set before Open so the open sequence adds its input block and delay for
            // cards.
            type = Type.Card;
            popupType = "ShowShopDetailCardPopup";
            selector.Set(type.ToString());
            selector.Set("Show");
            Open();
            closeButton.interactable = true;
            buyButton.onClick.RemoveAllListeners();
            // The listener removes itself and disables closing right after dispatching, so a
            // second tap cannot send another purchase before the popup hides.
            buyButton.onClick.AddListener(() =>
            {
                new ShopMessage.BuyShopItem(msg.Data).Dispatch();
                buyButton.onClick.RemoveAllListeners();
                closeButton.interactable = false;
                gameObject.SetActive(false);
            });
            // Stores the item and reads the balance before the lookups below, because the later
            // affordability check uses money.
            InitializeValue(msg.Data);
            UpdataMoney();

            // Looks for the first parcel entry whose first field is "card". Field 1 is the card
            // name and field 2 is the count.
            var parcelss = msg.Data.ShopItem.parcelInput.Data.FirstOrDefault(x => x[0] == "card");
            // With no card parcel the popup is already open but stays only partly filled, because
            // the method returns here after logging.
            if (parcelss == null)
            {
                Debug.LogError("<UI> 카드가 없는 상품을 ShopItem_card에 넣었습니다. Name: " + msg.Data.ShopItemData.Name);
                return;
            }

            var cardName = parcelss[1];
            // int.Parse throws if the count field is not a whole number.
            var cardCount = int.Parse(parcelss[2]);
            var cardData = CardDataRepository.GetCardData(cardName);
            var cardLevel = 1;
            var cardExtra = 0;
            // Defaults describe a card the player does not own: level 1, no extra copies, and the
            // requirement for level 1.
            var requiredCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, cardLevel);

            // 이미 보유해봤던 카드인 경우, 데이터 재설정
            var module = GameSystem.FindModule<CardModule>();
            // When the card module is present and the player owns the card, its real level and
            // extra copies replace the defaults.
            if (module != null)
            {
                var cardInfo = module.GetCard(cardName);
                if (cardInfo != null)
                {
                    cardLevel = cardInfo.level;
                    cardExtra = cardInfo.extra;
                    requiredCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, cardLevel);

                    // 해당 카드 상품이 1레벨 + 0세트인 경우, 상점 로직상 '다음 레벨업을 하기 위한 필요장수'를 넣어줘야한다.
                    // 0 / 1장인 상태 => 1장 획득 => 1 / 1장 => 1레벨 획득 => 2레벨 + 0세트 / 10장 이런 식인데, 1레벨에서 2레벨 넘어갈 때, 아래 로직을 타기 때문.
                    if (cardLevel == 1)
                    {
                        // Raising both values by one keeps the gauge from looking empty at level
                        // 1. For example, an owned level-1 card with 1 extra copy and a
                        // requirement of 2 is shown as 2/3.
                        cardExtra++;

                        ++requiredCount;
                    }
                }
            }

            // Because of the increment above, an owned level-1 card with a non-negative extra
            // count never lands here, so this case shows "not holding" with an empty gauge.
            if (cardLevel == 1 && cardExtra == 0)
            {
                upgradeSelector.Set("UnUpgradeable");
                // 레벨, 세트 둘 다 초기 상태인 경우. : 최초 획득 아이템인 경우. 아무것도 표시하지 않는다.
                upgradeSelector.Set("HideGaugeText");
                FontManager.CheckDefaultFont(upgradeCountText).text = LocalizationDataRepository.TranslateText("Text/NotHolding");
                progressBar.Value = 0;
            }
            else if (requiredCount > 1)
            {
                // 카드 장수 게이지바
                var upgradeable = cardExtra >= requiredCount;
                // For example, 3 extra copies against 10 required shows "3/10" at 0.3 and stays
                // unupgradeable; 12 against 10 shows "Upgradeable" with a fill of 1.2.
                upgradeSelector.Set(upgradeable == false ? "UnUpgradeable" : "Upgradeable");
                upgradeSelector.Set("ShowGaugeText");
                FontManager.CheckDefaultFont(upgradeCountText).text = string.Format("{0}/{1}", cardExtra, requiredCount);
                progressBar.Value = (float) cardExtra / requiredCount;
            }
            else // 1장단위 카드, 깜짝상자 등
            {
                // 장수 게이지 하단에 장수만 표시, 애니메이션x
                upgradeSelector.Set("UnUpgradeable");
                upgradeSelector.Set("ShowGaugeText");
                // With a requirement of 1 or less, only the count is shown: 3 extra gives "+3",
                // and 0 gives "0".
                FontManager.CheckDefaultFont(upgradeCountText).text = (cardExtra <= 0 ? string.Empty : "+") + cardExtra;
                progressBar.Value = cardExtra;
            }
            // The card view shows the player's owned level, or level 1 when the card is not owned.
            card.Set(cardData, cardLevel);
            FontManager.CheckDefaultFont(countText).text = cardCount.ToString();

            // set comment
            if (shopItemData.DescriptionKey.IsNullOrEmpty() == false)
            {
                commentText.SetActive(true);
                FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
            }
            else
            {
                commentText.SetActive(false);
            }
            // TimeBonus marks a free claim, which is allowed whatever the balance.
            var isFree = msg.Data.TimeBonus;

            // A missing price also counts as affordable.
            var available = shopItemData.ShopPrice == null || (int) money >= shopItemData.ShopPrice || isFree == true;

            UpdateButtonState(available);
            UpdateJapanButton(shopItemData);
            // Runs after UpdateButtonState and only sets the price text, not its color, so the
            // color chosen above remains.
            UpdatePriceDisplay(shopItemData, isFree);

            // 홍보 문구 설정
            flowText.Stop();
            // The scrolling summary is stopped on every open and restarted only for cards that are
            // not event cards.
            if (cardData.cardType != CardType.EventCard)
            {
                flowText.Init(LocalizationDataRepository.TranslateText(cardData.summaryKey));
                flowText.Play();
            }

            // Both the card and deck layouts use the "Card" background state.
            backGroupStatusSelector.Set("Card");
        }

        /// <summary>
        /// Opens the deck layout. It shows the deck's cards in the cached slots, and the buy button
        /// either goes through store billing or dispatches BuyShopItem.
        /// </summary>
        [Melvezo.Handler]
        void Handler(ShopMessage.ShowShopDeckDetailPopup msg)
        {
            type = Type.Deck;
            popupType = "ShowShopDeckDetailPopup";
            selector.Set(type.ToString());
            selector.Set("Show");
            Open();
            InitializeValue(msg.Data);
            UpdataMoney();

            // The deck is looked up by the name in the message, while the price and description
            // come from the shop item.
            var cardGroup = InitialDeckDataRepository.Get(msg.DeckName);
            deckNameText.SetTextTranslator(cardGroup.DisplayNameKey);

            // Each card name in the deck is resolved to its card data, keeping the deck's order.
            var cards = cardGroup.Cards.Select((x) =>
            {
                return CardDataRepository.GetCardData(x);
            }).ToList();

            
            int i = 0;
            int maxCount = cards.Count;
            // Slot i shows the deck's i-th card at level 1, and slots beyond the deck size are
            // hidden. If the deck has more cards than there are slots, the extra cards are not
            // shown.
            foreach (CardViewImage cardImage in deckCardList)
            {
                if (i < maxCount)
                {
                    cardImage.SetActive(true);
                    cardImage.Set(cards[i], 1);
                }
                else
                {
                    cardImage.SetActive(false);
                }
                ++i;
            }

            closeButton.interactable = true;
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(() =>
            {
                // A store product id sends the purchase through the billing-policy check when a
                // local price is known. Without a local price, the testing in-app purchase is used
                // only when that feature is available; otherwise nothing is dispatched.
                if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
                {
                    if (shopItemData.ToyLocalPrice != null)
                    {
                        new CheckBillingPolicy
                        {
                            productId = shopItemData.ToyProductId,
                                itemLocalName = shopItemData.Name,
                                itemLocalPrice = shopItemData.ToyLocalPrice,
                        }.Dispatch();
                    }
                    else
                    {
                        if ((int) Melvezo.FeatureMatrix.Get("TestingModule") == (int) Inclusion.Available)
                        {
                            new TestingModule.InAppPurchase
                            {
                                    productId = shopItemData.ToyProductId,
                            }.Dispatch();
                        }
                    }
                }
                else
                {
                    new ShopMessage.BuyShopItem(msg.Data).Dispatch();
                }

                // The popup closes after a tap whichever purchase path ran, including the case
                // where nothing was dispatched.
                closeButton.interactable = false;
                buyButton.onClick.RemoveAllListeners();
                gameObject.SetActive(false);
            });

            if (shopItemData.DescriptionKey.IsNullOrEmpty() == false)
            {
                commentText.SetActive(true);
                FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
            }
            else
            {
                commentText.SetActive(false);
            }

            var isFree = msg.Data.TimeBonus;
            // Store products are always purchasable from the popup's point of view, because
            // billing handles payment.
            if(shopItemData.ToyProductId.IsNullOrEmpty() == false)
            {
                UpdateButtonState(true);
            }
            else
            {
                var available = shopItemData.ShopPrice == null || (int) money >= shopItemData.ShopPrice || isFree == true;
                UpdateButtonState(available);
            }
            UpdateJapanButton(shopItemData);

            // The info button has no use in this layout.
            infoButton.SetActive(false);
            UpdatePriceDisplay(shopItemData, isFree);

            // The sub text is only switched on here when the item has a key.
            if (msg.Data.ShopItemData.SubTextKey.IsNullOrEmpty() == false)
            {
                subText.SetActive(true);
                subText.SetTextTranslator(msg.Data.ShopItemData.SubTextKey);
            }

            backGroupStatusSelector.Set("Card");
        }

        /// <summary>
        /// Opens the box layout for currency-type items. It shows the box image and product counts,
        /// and the buy flow matches the deck layout.
        /// </summary>
        [Melvezo.Handler]
        void Handler(ShopMessage.ShowShopMoneyDetailPopup msg)
        {
            type = Type.Etc;
            popupType = "ShowShopMoneyDetailPopup";
            selector.Set(type.ToString());
            selector.Set("Show");
            Open();

            InitializeValue(msg.Data);
            UpdataMoney();

            var boxProduct = shopItemData.GetFirst();
            // A second product is treated as a bonus only when the item has exactly two products.
            var boxProduct2 = shopItemData.ProductDatas.Count == 2 ? shopItemData.ProductDatas[1] : null;

            boxNameText.SetTextTranslator(shopItemData.DisplayNameKey);
            boxImage.sprite = BundleResources.Load<Sprite>(boxProduct.Image);
            closeButton.interactable = true;
            buyButton.onClick.RemoveAllListeners();
            // The purchase path is the same as in the deck layout: billing check, testing
            // purchase, or BuyShopItem, then close.
            buyButton.onClick.AddListener(() =>
            {
                if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
                {
                    if (shopItemData.ToyLocalPrice != null)
                    {
                        new CheckBillingPolicy
                        {
                            productId = shopItemData.ToyProductId,
                                itemLocalName = shopItemData.Name,
                                itemLocalPrice = shopItemData.ToyLocalPrice,
                        }.Dispatch();
                    }
                    else
                    {
                        if ((int) Melvezo.FeatureMatrix.Get("TestingModule") == (int) Inclusion.Available)
                        {
                            new TestingModule.InAppPurchase
                            {
                                    productId = shopItemData.ToyProductId,
                            }.Dispatch();
                        }
                    }
                }
                else
                {
                    new ShopMessage.BuyShopItem(msg.Data).Dispatch();
                }
                closeButton.interactable = false;
                buyButton.onClick.RemoveAllListeners();
                gameObject.SetActive(false);
            });

            // Outside Japan the bonus is merged into one number. For example, 100 plus a 20 bonus
            // shows "120", and a total of 0 hides the count.
            if (ShopHelper.IsJapan() == false)
            {
                var count = boxProduct.Count;
                if (boxProduct2 != null)
                    count += boxProduct2.Count;
                if (count > 0)
                {
                    productCountText.gameObject.SetActive(true);
                    FontManager.CheckDefaultFont(productCountText).text = count.ToString();
                }
                else
                {
                    productCountText.gameObject.SetActive(false);
                }
                bonusProductCountText.gameObject.SetActive(false);
            }
            else
            {
                // In Japan the base amount and the bonus are shown separately. For example, 100
                // and "+Bonus 20", with each hidden when its value is 0 or less.
                if (boxProduct.Count > 0)
                {
                    productCountText.gameObject.SetActive(true);
                    FontManager.CheckDefaultFont(productCountText).text = boxProduct.Count.ToString();
                }
                else
                {
                    productCountText.gameObject.SetActive(false);
                }

                if(boxProduct2 !=null && boxProduct2.Count > 0)
                {
                    bonusProductCountText.gameObject.SetActive(true);
                    FontManager.CheckDefaultFont(bonusProductCountText).text = "+" + LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus") + " " + boxProduct2.Count;
                }
                else
                {
                    bonusProductCountText.gameObject.SetActive(false);
                }
            }

            // set comment
            if (shopItemData.DescriptionKey.IsNullOrEmpty() == false)
            {
                commentText.SetActive(true);
                FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
            }
            else
            {
                commentText.SetActive(false);
            }

            var isFree = msg.Data.TimeBonus;

            // The affordability rule is the same as in the deck layout.
            if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
            {
                UpdateButtonState(true);
            }
            else
            {
                var available = shopItemData.ShopPrice == null || (int) money >= shopItemData.ShopPrice || isFree == true;
                UpdateButtonState(available);
            }
            UpdateJapanButton(shopItemData);

            infoButton.SetActive(false);
            UpdatePriceDisplay(shopItemData, isFree);
            // Currency, subscription and special-offer layouts use the "Normal" background.
            backGroupStatusSelector.Set("Normal");
        }

        /// <summary>
        /// Opens the box layout for subscriptions, using the first product's image with no counts.
        /// The buy flow is the same as in the deck layout.
        /// </summary>
        [Melvezo.Handler]
        void Handler(ShopMessage.ShowSubscriptionDetailPopup msg)
        {
            type = Type.Etc;
            popupType = "ShowShopSubscriptionDetailPopup";
            selector.Set(type.ToString());
            selector.Set("Show");
            Open();

            InitializeValue(msg.Data);
            UpdataMoney();

            var boxProduct = shopItemData.GetFirst();

            boxNameText.SetTextTranslator(shopItemData.DisplayNameKey);
            boxImage.sprite = BundleResources.Load<Sprite>(boxProduct.Image);
            closeButton.interactable = true;
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(() =>
            {
                if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
                {
                    if (shopItemData.ToyLocalPrice != null)
                    {
                        new CheckBillingPolicy
                        {
                            productId = shopItemData.ToyProductId,
                            itemLocalName = shopItemData.Name,
                            itemLocalPrice = shopItemData.ToyLocalPrice,
                        }.Dispatch();
                    }
                    else
                    {
                        if ((int) Melvezo.FeatureMatrix.Get("TestingModule") == (int) Inclusion.Available)
                        {
                            new TestingModule.InAppPurchase
                            {
                                productId = shopItemData.ToyProductId,
                            }.Dispatch();
                        }
                    }
                }
                else
                {
                    new ShopMessage.BuyShopItem(msg.Data).Dispatch();
                }
                closeButton.interactable = false;
                buyButton.onClick.RemoveAllListeners();
                gameObject.SetActive(false);
            });

            // Subscriptions show no product counts, so both count texts are hidden.
            productCountText.gameObject.SetActive(false);
            bonusProductCountText.gameObject.SetActive(false);

            // set comment
            if (shopItemData.DescriptionKey.IsNullOrEmpty() == false)
            {
                commentText.SetActive(true);
                FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
            }
            else
            {
                commentText.SetActive(false);
            }

            var isFree = msg.Data.TimeBonus;

            if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
            {
                UpdateButtonState(true);
            }
            else
            {
                var available = shopItemData.ShopPrice == null || (int)money >= shopItemData.ShopPrice || isFree == true;
                UpdateButtonState(available);
            }

            UpdateJapanButton(shopItemData);

            infoButton.SetActive(false);
            UpdatePriceDisplay(shopItemData, isFree);
            backGroupStatusSelector.Set("Normal");
        }

        /// <summary>
        /// Opens the special-offer layout. It fills one slot per product with a card view or an
        /// icon and count, and the buy flow is the same as in the deck layout.
        /// </summary>
        [Melvezo.Handler]
        void Handler(ShopMessage.ShowSpecialOffersDetailPopup msg)
        {
            type = Type.SpecialOffers;
            popupType = "ShowShopSpecialOffersDetailPopup";
            selector.Set(type.ToString());
            selector.Set("Show");
            Open();

            InitializeValue(msg.Data);
            UpdataMoney();

            spOffersNameText.SetTextTranslator(shopItemData.DisplayNameKey);
            spOffersSubText.SetTextTranslator(shopItemData.SubTextKey);

            closeButton.interactable = true;
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(() =>
            {
                if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
                {
                    if (shopItemData.ToyLocalPrice != null)
                    {
                        new CheckBillingPolicy
                        {
                            productId = shopItemData.ToyProductId,
                                itemLocalName = shopItemData.Name,
                                itemLocalPrice = shopItemData.ToyLocalPrice,
                        }.Dispatch();
                    }
                    else
                    {
                        if ((int) Melvezo.FeatureMatrix.Get("TestingModule") == (int) Inclusion.Available)
                        {
                            new TestingModule.InAppPurchase
                            {
                                productId = shopItemData.ToyProductId,
                            }.Dispatch();
                        }
                    }
                }
                else
                {
                    new ShopMessage.BuyShopItem(msg.Data).Dispatch();
                }
                closeButton.interactable = false;
                buyButton.onClick.RemoveAllListeners();
                gameObject.SetActive(false);
            });

            // Slot i is paired with product i, so a Money product, which is skipped, leaves its
            // slot hidden instead of moving later products forward.
            var products = msg.Data.ShopItemData.ProductDatas;

            for (var i = 0; i < spOffersProductGroup.childCount; i++)
            {
                var child = spOffersProductGroup.GetChild(i);
                // Every slot is hidden first, so slots left over from a larger earlier offer do
                // not show stale data.
                child.SetActive(false);
                if (i < products.Count && products[i].Type != ProductType.Money)
                {
                    var type = products[i].Type;
                    var nameText = GetProductNameText(products[i], msg.Data.ShopItemData.DisplayNameKey);
                    var image = products[i].Image;

                    child.SetActive(true);
                    FontManager.CheckDefaultFont(child.Find("Text_ProductName").GetComponent<Text>()).text = nameText;
                    FontManager.CheckDefaultFont(child.Find("Text_Bundle").GetComponent<Text>()).text = string.Format("x{0}", products[i].Count);

                    var image_item = child.Find("ItemIcon").GetComponent<Image>();
                    var card_Compact_RT = child.Find("CARD_Compact_RT").GetComponent<CardView>();

                    // Card products show a compact card at the player's current level, taken from
                    // the card-level query; other products show their image.
                    if (type == ProductType.Card)
                    {
                        image_item.SetActive(false);
                        card_Compact_RT.SetActive(true);
                        var cardData = CardDataRepository.GetCardData(products[i].Name);
                        var query = new CardModule.GetCardLevel
                        {
                            CardName = cardData.name,
                        };
                        query.Query();
                        card_Compact_RT.Set(cardData, query.Level);
                    }
                    else
                    {
                        card_Compact_RT.SetActive(false);
                        image_item.SetActive(true);
                        image_item.sprite = BundleResources.Load<Sprite>(image);
                    }

                    // The bonus text is hidden by default and only comes back for cash products in
                    // Japan that have a bonus.
                    var child_Bonus = child.FindChildByName("Text_Bonus").GetComponent<Text>();
                    child_Bonus.SetActive(false);
                    if (products[i].Type == ProductType.Cash)
                    {
                        bool isJapan = ShopHelper.IsJapan();
                        // The bonus is the first Money product whose name appears inside this cash
                        // product's name.
                        ProductData bonusProduct = msg.Data.ShopItemData.ProductDatas.Find(product => product.Type == ProductType.Money && products[i].Name.Contains(product.Name));
                        int bonusCount = bonusProduct == null ? 0 : bonusProduct.Count;
                        // For example, 500 with a 50 bonus shows "x500" and "+ Bonus 50" in Japan,
                        // and "x550" everywhere else.
                        if (isJapan && bonusCount > 0) // 일본은 보너스가 표기됨.
                        {
                            FontManager.CheckDefaultFont(child.Find("Text_Bundle").GetComponent<Text>()).text = string.Format("x{0}", products[i].Count);
                            child_Bonus.SetActive(true);
                            FontManager.CheckDefaultFont(child_Bonus).text = string.Format("+ {0} {1}", LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus"), bonusCount);
                        }
                        else
                        {
                            FontManager.CheckDefaultFont(child.Find("Text_Bundle").GetComponent<Text>()).text = string.Format("x{0}", products[i].Count + bonusCount);
                        }
                    }
                }
            }

            // set comment
            if (shopItemData.DescriptionKey.IsNullOrEmpty() == false)
            {
                commentText.SetActive(true);
                FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
            }
            else
            {
                commentText.SetActive(false);
            }
            var isFree = msg.Data.TimeBonus;
            if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
            {
                UpdateButtonState(true);
            }
            else
            {
                var available = shopItemData.ShopPrice == null || (int) money >= shopItemData.ShopPrice || isFree == true;
                UpdateButtonState(available);
            }

            UpdateJapanButton(shopItemData);

            infoButton.SetActive(false);
            UpdatePriceDisplay(shopItemData, isFree);
            backGroupStatusSelector.Set("Normal");
        }

        /// <summary>
        /// Subscriptions use the shop item's own translated name, and every other product type uses
        /// the product's display name.
        /// </summary>
        public string GetProductNameText(ProductData product, string shopItemName)
        {
            switch (product.Type)
            {
                case ProductType.Money:
                    return product.GetDisplayName();

                case ProductType.Subscription:
                    return LocalizationDataRepository.TranslateText(shopItemName);
            }

            return product.GetDisplayName();
        }

        #endregion

        /// <summary>
        /// The card layout gets a sequence that blocks input from start to end with a 0.2 s delay.
        /// Deck and Etc get an empty sequence with no delay, and any other type, such as
        /// SpecialOffers, uses the base popup tween.
        /// </summary>
        public override Tween GetOpenSequence()
        {
            var seq = DOTween.Sequence();
            switch (type)
            {
                case Type.Card:
                    seq.OnStart(() => new ModalModule.EnableInputBlock().Dispatch());
                    seq.OnComplete(() => new ModalModule.DisableInputBlock().Dispatch());
                    seq.SetDelay(0.2f);
                    break;
                case Type.Deck:
                case Type.Etc:
                    break;
                default:
                    return base.GetOpenSequence();
            }
            return seq;
        }

        /// <summary>
        /// Blocks input while closing, and after 0.2 s hides the info button, clears its listeners
        /// and deactivates the popup.
        /// </summary>
        public override Tween GetCloseSequence()
        {
            // A destroyed Unity object compares equal to null, so no tween is built for it.
            if (gameObject == null)
            {
                return null;
            }

            var seq = DOTween.Sequence();
            seq.OnStart(() => new ModalModule.EnableInputBlock().Dispatch());
            seq.OnComplete(() => new ModalModule.DisableInputBlock().Dispatch());
            seq.InsertCallback(0.2f, () =>
            {
                if (infoButton != null)
                {
                    infoButton.SetActive(false);
                    infoButton.onClick.RemoveAllListeners();
                }
                // Checked again because the popup may be destroyed during the 0.2 s wait.
                if (gameObject != null)
                {
                    gameObject.SetActive(false);
                }
            });
            return seq;
        }

        /// <summary>
        /// Answers a query for the deck slot that shows a given card name. It fills the query and
        /// returns true on the first match, and returns false when no cached slot matches.
        /// </summary>
        [Melvezo.Handler]
        bool OnHandle(ShopMessage.GetShopItemCardViewImage query)
        {
            foreach (var cardImage in deckCardList)
            {
                if (cardImage.GetCardInfo().CardName == query.CardName)
                {
                    query.CardViewImage = cardImage;
                    return true;
                }
            }
            return false;
        }
    }
}
