/*
 * Shows a popup offering a single card in several bundle sizes that can be bought with in-game
 * money. Awake binds one product group to each child of the Products transform and wires each
 * group's button to buy the bundle at the same index in sellDataList. Initialize must run before
 * any button is pressed, since it stores that list and fills each group's count, price, currency
 * icon and sold-out state. It also shows the shop reset time in a 12-hour format.
 */
namespace ZenviRen.UI.Shop
{
    using System;
    using System.Collections.Generic;

    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;

    using EvtaRel.Data;
    using static ZenviRen.Data.DB;
    using ZenviRen.Localization;
    using ZenviRen.UI.StateSelector;
    using ZenviRen.Sound;

    using ZenviRen.Protocol;

    public partial class CardPurchasePopup : BasePopup
    {
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        [SceneObject("./Text_PurchaseCountTitle/Text_Count")]
        Text countText;
        [SceneObject("./Text_ResetTime")]
        Text resetTimeText;
        [SceneObject("./Products")]
        Transform products;

        /// <summary>
        /// Set by Initialize and read by the buy buttons, with entry i matching product group i.
        /// </summary>
        List<SellData> sellDataList;
        /// <summary>
        /// One entry per child of the Products transform, in child order, filled once in Awake.
        /// </summary>
        List<ProductGruop> productGroupList = new List<ProductGruop>();

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click);
                Close();
            });

            var childCount = products.childCount;
            for (int i = 0; i < childCount; i++)
            {
                // Copies the loop index so that each button's closure keeps its own position
                // instead of the final value of i.
                var index = i;
                var context = products.GetChild(i);

                ProductGruop productGroup;
                {
                    productGroup = new ProductGruop
                    {
                        CardViewList = new List<CardView>(context.GetComponentsInChildren<CardView>()),
                        CountText = context.FindChildByName<Text>("Text_Amount"),
                        PriceText = context.FindChildByName<Text>("Text_Price"),
                        MoneyIcon = context.FindChildByName<StateSelector_V3>("MoneyIcon"),
                        Button = context.GetComponentInChildren<Button>(),
                        SoldOut = context.FindChildByName("Text_SoldOut").gameObject,
                    };
                }
                // Buys through ShopModule only when that module is found and the entry is not
                // null. The popup closes either way.
                productGroup.Button.onClick.AddListener(() =>
                {
                    var module = GameSystem.FindModule<ShopModule>();
                    if (module != null)
                    {
                        var sellData = this.sellDataList[index];
                        if (sellData != null)
                            module.BuyCardByGold(sellData.CardName, sellData.Count);
                    }

                    Close();
                    // 스테이지 추천카드 뽑기팝업도 바뀐 최대개수를 나타내야하므로 닫아준다.
                    new AcquirableStagePopup.CloseMessage().Dispatch();
                });

                productGroupList.Add(productGroup);
            }
        }

        /// <summary>
        /// sellDataList needs at least as many entries as there are product groups, because each
        /// group reads the entry at its own index.
        /// </summary>
        public void Initialize(string cardName, List<SellData> sellDataList, int remainCount, int totalCount)
        {
            this.sellDataList = sellDataList;

            var cardData = CardDataRepository.GetCardData(cardName);
            subText.SetStringFormatArgs(LocalizationDataRepository.TranslateText(cardData.currentAliasKey));
            subText.ApplyTranslate();

            for (int i = 0; i < this.productGroupList.Count; ++i)
            {
                var productGroup = this.productGroupList[i];

                var q = new CardModule.GetCardLevel { CardName = cardName };
                q.Query();

                foreach (var cardView in productGroup.CardViewList)
                    cardView.Set(cardData, q.Level, 0);

                productGroup.CountText.text = sellDataList[i].Count.ToString();
                productGroup.PriceText.text = sellDataList[i].Price.ToString();
                productGroup.MoneyIcon.Set(sellDataList[i].MoneyType);
                // The buy button and the sold-out label are shown in turn, so exactly one of them
                // is visible.
                productGroup.Button.SetActive(!sellDataList[i].SoldOut);
                productGroup.SoldOut.SetActive(sellDataList[i].SoldOut);

                var getMoney = new MoneyModule.GetMoneyQuery(sellDataList[i].MoneyType);
                getMoney.Query();
                // The button stays visible but cannot be pressed when the current balance of that
                // currency is below the bundle price. For example, 120 held against a price of 150
                // disables it.
                productGroup.Button.interactable = getMoney.Money >= sellDataList[i].Price;
            }

            countText.text = $"{remainCount}/{totalCount}";
            // The remaining/total text is filled in but then hidden.
            countText.SetActive(false);

            var timeSpan = new EvtaRel.EpochDateBorder.BorderShop().BorderTime;
            var hour = timeSpan.Hours;
            var am_pm = "AM";
            // Hours above 12 are shown as PM. For example, a border time of 15:30 becomes "PM
            // 03:30" and 09:05 becomes "AM 09:05".
            if (hour > 12)
            {
                hour -= 12;
                am_pm = "PM";
            }
            resetTimeText.text = $"{am_pm} {hour:00}:{timeSpan.Minutes:00}";
        }

        void Close_Button()
        {
            SoundModule.PlayUISound(UISound.Click);
            Close();
        }

        /// <summary>
        /// An immutable description of one bundle, built from the shop item row and how many more
        /// purchases are allowed.
        /// </summary>
        public class SellData
        {
            public readonly string CardName;
            public readonly int Count;
            public readonly int Price;
            public readonly string MoneyType;
            public readonly bool SoldOut;

            public SellData(string cardName, int count, ShopItemData itemData, int availableCount)
            {
                CardName = cardName;
                Count = count;
                // The total price is the unit price times the bundle count, and a missing unit
                // price counts as 0. For example, a unit price of 50 with a count of 3 gives 150.
                Price = (itemData.ShopPrice ?? 0) * count;
                MoneyType = itemData.ShopPriceType;
                // A bundle is sold out only when exactly zero purchases remain.
                SoldOut = availableCount == 0;
            }
        }

        public partial class ProductGruop
        {
            public List<CardView> CardViewList;
            public Text CountText;
            public Text PriceText;
            public StateSelector_V3 MoneyIcon;
            public Button Button;
        }
    }
}
