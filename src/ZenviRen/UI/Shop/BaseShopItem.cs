/*
 * Abstract base for one entry in a shop list. SetData binds a ShopItemUIData, refreshes the
 * button, sell-type state, price and new-mark indicator, then re-runs the same refresh whenever
 * the data signals a change. A click runs a refresh query for the shop and then dispatches the
 * popup message that matches the shop or product type. For unavailable items in Random shops,
 * UpdateSellType stores a next-purchase time, and Update counts down to it each frame.
 */
using Sirenix.OdinInspector;
using SELRINOR.Network;
using ZenviRen.Sound;
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;
using ZenviRen.UI.StateSelector;
using static ZenviRen.UI.Shop.ShopMessage;
using Melvezo;
using ZenviRen.Protocol;
using EvtaRel;
using ZenviRen.Localization;
using ZenviRen.ReddotIndicator;

namespace ZenviRen.UI.Shop
{
    public abstract class BaseShopItem : MVUIPartBehaviour
    {
        [SceneObject("./")]
        Button button;
        [SceneObject("./")]
        StateSelector_V3 sellTypeSelector;

        [SceneObject("./Text_Price/MoneyIcon")]
        StateSelector_V3 moneyIconSelector;
        [SceneObject("./Text_Price")]
        Text priceText;

        [SceneObject("./Text_UntilNextPurchase")]
        Text untilNextPurchaseText;

        protected ShopItemUIData data;
        /// <summary>
        /// Countdown target, set only for unavailable Random-type items outside the two special
        /// shops; Update shows nothing while it is null.
        /// </summary>
        DateTime? nextPurchaseTimeUtc;


        #region MonoBehaviours
        protected override void Awake()
        {
            base.Awake();

            // Runs OnClick first, then plays the click sound on this button.
            button.onClick.AddListener(() =>
            {
                OnClick();
                SoundModule.PlayUISound(UISound.Click, button);
            });
        }

        void mvt()
        {
            button.interactable = data.Available;

            UpdateSellType();
            UpdatePrice();
            UpdateNewIndicator();
        }

        /// <summary>
        /// Ticks the countdown each frame; once the target time has passed, the text keeps its last
        /// value.
        /// </summary>
        void Update()
        {
            if (nextPurchaseTimeUtc == null)
                return;

            DateTime time = nextPurchaseTimeUtc.Value;
            DateTime now = DateTime.UtcNow;
            if (time >= now)
            {
                TimeSpan span = time - now;
                // Drops fractional seconds, so the default TimeSpan format prints 01:02:03 for 1 h
                // 2 min 3.7 s.
                span = TimeSpan.FromSeconds(Math.Floor(span.TotalSeconds));

                FontManager.CheckDefaultFont(untilNextPurchaseText).text = span.ToString();
            }
        }
        #endregion

        #region Interfaces
        /// <summary>
        /// Entry point for binding data: shows the item, refreshes every indicator, then listens on
        /// the data so later changes refresh it again. Each call adds another listener to the given
        /// data.
        /// </summary>
        public virtual void SetData(ShopItemUIData data_)
        {
            data = data_;
            gameObject.SetActive(true);
            button.interactable = data.Available;

            UpdateSellType();
            UpdatePrice();
            UpdateNewIndicator();

            data.AddListener(() =>
            {
                button.interactable = data.Available;

                UpdateSellType();
                UpdatePrice();
                UpdateNewIndicator();
            });
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Routes a click to a popup by dispatching a message. Nothing happens when the shop's
        /// refresh query returns false, and product types not listed below open nothing.
        /// </summary>
        protected virtual void OnClick()
        {
            var refreshRet = new ShopSceneModule.RefreshQuery(data.ShopItemData.ShopName);
            if (refreshRet.Query() == false)
                return;

            switch (data.ShopItemData.ShopName)
            {
            // Recharge shops always use the money detail popup, whatever the product type.
            case "GemRecharge":
            case "GoldRecharge":
                new ShowShopMoneyDetailPopup { Data = data }.Dispatch();
                return;
            }

            var first = data.ShopItemData.GetFirst();
            switch (first.Type)
            {
            case ProductType.Money:
            case ProductType.Cash:
                // A money or cash item carrying several products is shown as a special offer.
                if (data.ShopItemData.ProductDatas.Count > 1)
                {
                    new ShowSpecialOffersDetailPopup { Data = data }.Dispatch();
                }
                else
                {
                    new ShowShopMoneyDetailPopup { Data = data }.Dispatch();
                }
                break;
            case ProductType.RandomBox:
                new ShowShopRandomBoxDetailPopup { Data = data }.Dispatch();
                break;
            case ProductType.PersonalChest:
                new ShowPersonalChestBoxUI { Data = data }.Dispatch();
                break;
            }
        }

        /// <summary>
        /// 根據購買類型更新 UI
        /// </summary>
        void UpdateSellType()
        {
            // Available items are shown as free when they have a time bonus, or when they have no
            // store product id and a price of zero; otherwise they are for sale.
            if (data.Available)
            {
                var time = data.TimeBonus;
                var toyProductId = data.ShopItemData.ToyProductId;
                var price = data.ShopItemData.ShopPrice;

                if (time || (toyProductId.IsNullOrEmpty() && price == 0))
                    sellTypeSelector.Set("FreeProduct");
                else
                    sellTypeSelector.Set("SellItem");
            }
            else
            {
                switch (data.ShopItemData.SellingType)
                {
                    case SellingType.Random:
                        {
                            // These two shops show sold out instead of a countdown.
                            if (data.ShopItemData.ShopName == ShopType.SpecialCardDeal
                                || data.ShopItemData.ShopName == ShopType.SpecialOffer)
                            {
                                sellTypeSelector.Set("SoldOut");
                            }
                            else
                            {
                                var dataModule = GameSystem.FindModule<ServerDataModule>();
                                var shopRow = dataModule.User.Shop.ReadByKey(data.ShopItemData.ShopName);

                                // The next purchase is one day after the shop row's start date,
                                // read with the account's timezone offset and converted to UTC;
                                // Update counts down to it.
                                nextPurchaseTimeUtc = (shopRow.startDate
                                    .ToTimestamp(dataModule.User.Account.TryRead().timezoneOffset)
                                    + TimeSpan.FromDays(1))
                                    .ToDateTime(SilvervineServerEngine.Timezone.UTC);

                                sellTypeSelector.Set("UntilNextPurchase");
                            }

                            break;
                        }
                    default:
                        sellTypeSelector.Set("SoldOut");
                        break;
                }
            }
        }

        /// <summary>
        /// 根據購買類型更新 UI
        /// </summary>
        void UpdatePrice()
        {
            // gemType marks a zero price shown without a store local price; it hides the price
            // text further down.
            bool gemType = false;
            var shopData = data.ShopItemData;

            // A store local price string takes precedence over the numeric ShopPrice.
            if (shopData.ToyLocalPrice.IsNullOrEmpty() == false)
                FontManager.CheckDefaultFont(priceText).text = shopData.ToyLocalPrice;
            else
            {
                if (shopData.ShopPrice == 0)
                    gemType = true;
                
                FontManager.CheckDefaultFont(priceText).text = shopData.ShopPrice.ToString();
            }

            // Known currency names select their own icon state; any other name shows the cash
            // icon.
            switch (shopData.ShopPriceType)
            {
                case "Gold":
                case "Gem":
                case "Operation":
                case "SpecialMission":
                case "RChallenge":
                case "Arena":
                    moneyIconSelector.Set(shopData.ShopPriceType);
                    break;
                default:
                    moneyIconSelector.Set("Cash");
                    break;
            }

            // Time-bonus and zero-price items hide the price text and reset the icon to Cash.
            if (data.TimeBonus || gemType)
            {
                moneyIconSelector.Set("Cash");
                priceText.SetActive(false);
            }
            else
                priceText.SetActive(true);
        }

        public void UpdateNewIndicator()
        {
            // Reads a StateSelector_V3 on this same object; without one, the indicator step is
            // skipped.
            var reddotIndicator = transform.GetComponent<StateSelector_V3>();
            if (reddotIndicator != null)
            {
                if (data.ShowIndicator == false)
                    reddotIndicator.Set(ReddotIndicatorModule.NEW_MARK_OFF);
                else
                    reddotIndicator.Set(ReddotIndicatorModule.NEW_MARK_ON);
            }
        }
        #endregion
    }
}
