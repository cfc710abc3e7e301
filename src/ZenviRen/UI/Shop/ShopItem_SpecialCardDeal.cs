/*
 * Drives a card-deal shop slot: the cards named in the item's parcel input, a countdown to the
 * shop's next daily reset, and a reload button. Awake must run before SetData, because it collects
 * the CardViews that SetData fills and wires the card and reload click handlers. SetData reads the
 * server-side shop state to set nextDay and refreshPrice. Update turns nextDay into remaining-time
 * text, and OnReloadClick uses both values in a confirmation dialog. When that dialog is
 * confirmed, OnRefreshConfirm dispatches a reset message for myShopType.
 */
#region

using System;
using System.Collections.Generic;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using IxmeZa;
using SilvervineServerEngine;
using ZenviRen.UI.StateSelector;
using System.Linq;
using static ZenviRen.Data.DB;
using static ZenviRen.UI.Modal.ModalModule;
using ZenviRen.Sound;
using SELRINOR.Network;
using ZenviRen.Localization;

#endregion

namespace ZenviRen.UI.Shop
{
    public class ShopItem_SpecialCardDeal : BaseShopItem
    {
        [SceneObject("./")]
        StateSelector_V3 selector;

        [SceneObject("./ItemIconGroup")]
        Transform productRoot;

        [SceneObject("./Button_Reload")]
        Button reloadButton;

        [SceneObject("./Button_Reload/Text")]
        Text reloadButtonText;

        [SceneObject("./Button_Reload/TextDisable")]
        Text reloadButtonTextDisable;

        [SceneObject("./Text_RemainingTime")]
        Text remainTimeText;

        /// <summary>
        /// Filled once in Awake; its length caps how many cards SetData can show.
        /// </summary>
        List<CardView> cardViewList;
        /// <summary>
        /// Shop name from the last SetData. It is used for the RefreshQuery check and is sent in
        /// the reset message.
        /// </summary>
        string myShopType;
        /// <summary>
        /// UTC end of the current shop day. It stays null until SetData runs, and while it is null
        /// OnReloadClick does nothing.
        /// </summary>
        DateTime? nextDay = null;
        /// <summary>
        /// Price of the next refresh, chosen in SetData from the price table; a value of 0 selects
        /// the free-refresh dialog text.
        /// </summary>
        int refreshPrice;

        public ShopItem_SpecialCardDeal()
        {

        }

        protected override void Awake()
        {
            base.Awake();
            reloadButton.onClick.AddListener(OnReloadClick);

            // GetComponentsInChildren without arguments skips inactive objects, so only CardViews
            // active at Awake are collected.
            cardViewList = new List<CardView>(productRoot.GetComponentsInChildren<CardView>());
            foreach (var card in cardViewList)
            {
                // Each collected CardView needs a ShowDetailCardPointerHandler, whose click opens
                // the card detail popup.
                var handler = card.GetComponent<ShowDetailCardPointerHandler>();
                handler.OnClick = OnCardViewClick;
            }
        }

        void Update()
        {
            var timeString = string.Empty;
            if (nextDay != null)
            {
                var next = nextDay.Value;
                var now = DateTime.UtcNow;
                // When nextDay is unset or already passed, timeString stays empty and the
                // remaining-time text is hidden.
                if (next >= now)
                {
                    var remain = next - now;
                    // For example, 2h 15m left uses the HHMM format with (2, 15), while 45m left
                    // uses the MM format with 45.
                    if (remain.Hours > 0)
                    {
                        var textWithFormat = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountHHMM/C6E8B0BD");
                        timeString = string.Format(textWithFormat, remain.Hours, remain.Minutes);
                    }
                    else
                    {
                        var textWithFormat = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountMM/51654A7A");
                        timeString = string.Format(textWithFormat, remain.Minutes);
                    }
                }
            }

            if (!timeString.IsNullOrEmpty())
            {
                remainTimeText.CheckDefaultFont().text = timeString;
                remainTimeText.CheckDefaultFont().SetActive(true);
            }
            else
            {
                remainTimeText.CheckDefaultFont().SetActive(false);
            }
        }

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            // 카드 로드 및 셋팅
            var cardDataList = new List<CardData>();
            // Only parcels whose first element is "card" add a card, kept in parcel order; all
            // other parcel kinds are skipped.
            foreach (var parcel in data.ShopItem.parcelInput.Data)
            {
                switch (parcel[0])
                {
                    case "card":
                        var cardName = parcel[1];
                        CardData cardData = CardDataRepository.GetCardData(cardName);
                        cardDataList.Add(cardData);
                        break;
                }
            }
            // Views beyond the number of cards are hidden; cards beyond the number of views are
            // not shown.
            for (var i = 0 ; i < cardViewList.Count ; ++i)
            {
                if (i < cardDataList.Count)
                {
                    // Each card's level is queried by name so the view shows the player's level.
                    CardModule.GetCardLevel query = new CardModule.GetCardLevel()
                    {
                        CardName = cardDataList[i].name
                    };
                    query.Query();

                    cardViewList[i].SetActive(true);
                    cardViewList[i].Set(cardDataList[i], query.Level);
                }
                else
                {
                    cardViewList[i].SetActive(false);
                }
            }

            myShopType = data.ShopItemData.ShopName;
            selector.Set(myShopType == ShopType.PremiumCardDeal ? "ProductType2" : "ProductType1");

            // refresh 시간과 비용 계산
            var _userDataModule = GameSystem.FindModule<ServerDataModule>();
            var shop = _userDataModule.User.Shop.ReadByKey(myShopType);
            var offset = _userDataModule.User.Account.TryRead().timezoneOffset;
            // The shop's startDate is converted with the account's timezone offset, moved forward
            // one day, and turned back into UTC.
            nextDay = (shop.startDate.ToTimestamp(offset) + TimeSpan.FromDays(1)).ToDateTime(Timezone.UTC);
            var shopData = ShopDataRepository.Find(myShopType);
            // RefreshPrice is a slash-separated list such as "0/100/200", indexed by refreshCount
            // clamped to RefreshMaxCount - 1. With RefreshMaxCount 3 and refreshCount 5, index 2
            // gives 200. int.Parse fails on any entry that is not a number.
            var prices = shopData.RefreshPrice.Split('/');
            var priceList = prices.Select(int.Parse).ToList();
            var count = Math.Min(shop.refreshCount, shopData.RefreshMaxCount - 1);
            refreshPrice = priceList[count];
            var enableReload = false;

            // 재화 체크
            var getMoney = new MoneyModule.GetMoneyQuery(shopData.RefreshMoneyType);
            if (getMoney.Query())
            {
                // The button is interactable only if the money query succeeds and the balance
                // covers refreshPrice; a failed query is logged and leaves it disabled.
                enableReload = refreshPrice <= getMoney.Money;
            }
            else
            {
                Trace.Error("ShopItem_SpecialCardDeal - INVALID_MONEY");
            }
            reloadButton.interactable = enableReload;

            // 무료 횟수 체크
            var freeLimitCount = ShopDataRepository.Data[myShopType].RefreshPrice.Split('/').Where(price => price.Equals("0")).Count();
            var reloadCount = freeLimitCount - shop.refreshCount;
            if (reloadCount <= 0)
            {
                var textWithFormat = LocalizationDataRepository.TranslateText("Text/ShopScene/SpecialCardDeal/Cost");
                reloadButtonText.CheckDefaultFont().text = string.Format(textWithFormat, this.refreshPrice);
                reloadButtonTextDisable.CheckDefaultFont().text = string.Format(textWithFormat, this.refreshPrice);
            }
            else
            {
                var textWithFormat = LocalizationDataRepository.TranslateText("Text/Shop/CardSDealRefresh");
                reloadButtonText.CheckDefaultFont().text = string.Format(textWithFormat, reloadCount);
                reloadButtonTextDisable.CheckDefaultFont().text = string.Format(textWithFormat, reloadCount);
            }

            //리플레시 가능?
            if (data.Available) {
                // The button is shown only while refreshCount has not passed RefreshMaxCount - 1,
                // and is always hidden when the item is not Available.
                reloadButton.SetActive(shop.refreshCount <= shopData.RefreshMaxCount - 1);
            }
            else {
                reloadButton.SetActive(false);
            }
        }

        protected override void OnClick()
        {
            // UI refresh 처리 체크 (너무 빠르게 refresh 못하게)
            var query = new ShopSceneModule.RefreshQuery(this.data.ShopItemData.ShopName);
            // RefreshQuery returning false blocks the popup, as it also blocks the reload.
            if (!query.Query())
            {
                return;
            }

            var command = new SpecialCardDealPopup.OpenSpecialCardDealPopup()
            {
                Data = this.data,
            };
            command.Dispatch();
        }

        /// <summary>
        /// Reset 구매 버튼
        /// </summary>
        void OnReloadClick()
        {
            if (!nextDay.HasValue)
            {
                return;
            }

            // UI refresh 처리 체크 (너무 빠르게 refresh 못하게)
            var query = new ShopSceneModule.RefreshQuery(myShopType);
            if (!query.Query())
            {
                return;
            }

            var now = DateTime.UtcNow;
            // The hours and minutes until reset, together with refreshPrice, fill the dialog
            // format; when the price is 0, the free variant of the text is used.
            var sub = nextDay.Value - now;

            var message = LocalizationDataRepository.TranslateText("Text/Shop/Refresh");
            if (refreshPrice == 0)
                message = LocalizationDataRepository.TranslateText("Text/Shop/Refresh/Free");
            var openDialogueCommand = new OpenDialogueMessage()
            {
                Description = string.Format(message, sub.Hours, sub.Minutes, refreshPrice),
                ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes"),
                CancelText = LocalizationDataRepository.TranslateText("Text/Button/No"),
                OnConfirmAction = OnRefreshConfirm,
            };
            openDialogueCommand.Dispatch();

            SoundModule.PlayUISound(UISound.Click, reloadButton);
        }

        void OnCardViewClick(CardView _cardView)
        {
            // The detail popup takes the name and level stored on the clicked CardView and opens
            // with SetupUpgrade enabled.
            var cardInfo = _cardView.GetCardInfo();
            var command = new OpenDetailCardPopup()
            {
                CardData = CardDataRepository.GetCardData(cardInfo.CardName),
                Level = cardInfo.Level,
                SetupUpgrade = true
            };
            command.Dispatch();
        }

        private void OnRefreshConfirm()
        {
            // Only dispatches the reset for myShopType; no local state is changed here.
            var command = new ShopMessage.SpecialCardDealReset()
            {
                ShopName = this.myShopType
            };
            command.Dispatch();
        }
    }
}
