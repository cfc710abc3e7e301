/*
 * Shows a bundle of up to three products in one shop slot, with a countdown to the end of a daily
 * sale. Awake builds one view record for each of the first three children of the product group and
 * wires card taps to the detail card popup. SetData fills those records and sets nextDay, which
 * Update reads every frame to redraw or hide the remaining-time text. Clicking refreshes the shop
 * and, if that succeeds, opens the special offer detail popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using IxmeZa;

namespace ZenviRen.UI.Shop
{
    public partial class ShopItem_CosmicCluster : BaseShopItem
    {
        [SceneObject("./Text_ProductName")]
        private Text nameText;

        [SceneObject("./ProductGroup")]
        private Transform productGroup;

        [SceneObject("./Text_RemainingTime")]
        private Text remainTimeText;

        /// <summary>
        /// The UTC moment the current sale day ends. While it is null, Update leaves the countdown
        /// string empty and hides the timer text.
        /// </summary>
        private DateTime? nextDay;
        /// <summary>
        /// Awake reads exactly this many children of productGroup, so the prefab needs at least
        /// three. SetData therefore shows at most three products.
        /// </summary>
        private readonly int ITEM_MAX_COUNT = 3;

        public partial class ProductView
        {
            /// <summary>
            /// Holds the widgets of one product child. Root, assigned in Awake, is the child's game
            /// object, which SetData shows or hides.
            /// </summary>
            public Image IconImage;
            public CardView CardView;
            public Text NameText;
            public Text CountText;
            public Text BonusText;
        }

        /// <summary>
        /// Slot i here is child i of productGroup and displays products[i] in SetData.
        /// </summary>
        private List<ProductView> productViewList = new List<ProductView>();

        protected override void Awake()
        {
            base.Awake();

            // 인스턴스 리스트 세팅.
            for (int i = 0; i < ITEM_MAX_COUNT; ++i)
            {
                var productObject = productGroup.GetChild(i);
                productViewList.Add(new ProductView()
                {
                    Root = productObject.gameObject,
                    IconImage = productObject.Find("ItemIcon").GetComponent<Image>(),
                    CardView = productObject.Find("CARD_Compact_RT").GetComponent<CardView>(),
                    NameText = productObject.Find("Text_ProductName").GetComponent<Text>(),
                    CountText = productObject.FindChildByName("Text_Bundle").GetComponent<Text>(),
                    BonusText = productObject.FindChildByName("Text_Bonus").GetComponent<Text>(),
                });
            }

            // 카드 터치 이벤트 오브젝트 한번에 설정
            foreach (var product in productViewList)
            {
                var pointerHandler = product.CardView.GetComponent<ZenviRen.UI.ShowDetailCardPointerHandler>();
                // Each card view opens the detail card popup for the card it currently shows, at
                // its shown level, with upgrade setup enabled.
                pointerHandler.OnClick = (_cardView) => {

                    var cardInfo = _cardView.GetCardInfo();
                    var modal = new ZenviRen.UI.Modal.ModalModule.OpenDetailCardPopup
                    {
                        CardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(cardInfo.CardName),
                        Level = cardInfo.Level,
                        SetupUpgrade = true,
                    };
                    modal.Dispatch();

                };
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The string stays empty when nextDay is null or already past, which makes the timer
            // text hide below.
            var countdownString = string.Empty;
            if (nextDay != null)
            {
                var nextTime = (DateTime)nextDay;
                var _1now = DateTime.UtcNow;
                if (nextTime >= _1now)
                {
                    var leftTime = nextTime - _1now;
                    // This uses the Hours component, not the total hours. For example, 2h 05m left
                    // uses the hours-and-minutes template with 2 and 5, while 45m left uses the
                    // minutes-only template with 45.
                    if (leftTime.Hours > 0)
                    {
                        var template = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountHHMM/C6E8B0BD");
                        countdownString = string.Format(template, leftTime.Hours, leftTime.Minutes);
                    }
                    else
                    {
                        var template = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountMM/51654A7A");
                        countdownString = string.Format(template, leftTime.Minutes);
                    }
                }
            }

            if (!countdownString.IsNullOrEmpty())
            {
                FontManager.CheckDefaultFont(remainTimeText).text = countdownString;
                FontManager.CheckDefaultFont(remainTimeText).SetActive(true);
            }
            else
            {
                FontManager.CheckDefaultFont(remainTimeText).SetActive(false);
            }
        }

        protected override void OnClick()
        {
            var queryRefresh = new ShopSceneModule.RefreshQuery(data.ShopItemData.ShopName);
            if (queryRefresh.Query() == false)
                return;

            var openDetailMessage = new ShopMessage.ShowSpecialOffersDetailPopup
            {
                Data = data
            };
            openDetailMessage.Dispatch();
        }

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            nameText.SetTextTranslator(data.ShopItemData.DisplayNameKey);

            // 상시 출현은 오늘 하루동안 판매. 하룻동안 계속 나오니까 남은 시간 표시 해 줘야 함.
            // 한정은 판매 기간이 정해져 있지
            var sellingType = data.ShopItemData.SellingType;
            // For the daily types, the shop row's start date is turned into a timestamp using the
            // account's timezone offset. One day is added, and the result is converted to a UTC
            // DateTime so Update can compare it with DateTime.UtcNow. The Once type hides the
            // timer text.
            switch (sellingType)
            {
                case Protocol.SellingType.Fixed:
                case Protocol.SellingType.Random:
                case Protocol.SellingType.Periodic:
                    {
                        var serverDataModule = GameSystem.FindModule<SELRINOR.Network.ServerDataModule>();
                        var shopRow = serverDataModule.User.Shop.ReadByKey(data.ShopItemData.ShopName);
                        EvtaRel.TimezoneOffset offset = serverDataModule.User.Account.TryRead().timezoneOffset;
                        nextDay = (shopRow.startDate.ToTimestamp(offset) + TimeSpan.FromDays(1)).ToDateTime(SilvervineServerEngine.Timezone.UTC);
                    }
                    break;
                case Protocol.SellingType.Once:
                    remainTimeText.SetActive(false);
                    break;
            }

            // eventBand comes from the base item and is shown only when the item carries bonus
            // items.
            eventBand.SetActive(data.ShopItemData.BonusItemCount > 0);

            var products = data.ShopItemData.ProductDatas;
            for (int i = 0; i < productViewList.Count; ++i)
            {
                var productView = productViewList[i];
                // Every slot is hidden first. Slots past the product count, and slots holding a
                // Money product, therefore stay hidden.
                productView.Root.SetActive(false);

                // Slots follow product indexes. With products [Card, Money, Cash], slot 1 stays
                // hidden and the cash appears in slot 2.
                if (i >= products.Count || products[i].Type == ProductType.Money)
                    continue;

                var type = products[i].Type;
                var productName = products[i].GetDisplayName();
                var productImage = products[i].Image;

                productView.Root.SetActive(true);

                FontManager.CheckDefaultFont(productView.NameText).text = productName;
                FontManager.CheckDefaultFont(productView.CountText).text = $"x{products[i].Count}";

                if (type == ProductType.Card)
                {
                    var cardName = products[i].Name;

                    // The card is drawn at the level the card module reports for the player.
                    var getCardLevel = new CardModule.GetCardLevel { CardName = cardName };
                    getCardLevel.Query();

                    productView.IconImage.SetActive(false);
                    productView.CardView.SetActive(true);
                    productView.CardView.Set(Data.DB.CardDataRepository.GetCardData(cardName), getCardLevel.Level);
                }
                else
                {
                    productView.IconImage.SetActive(true);
                    productView.CardView.SetActive(false);
                    productView.IconImage.sprite = BundleResources.Load<Sprite>(productImage);
                }

                productView.BonusText.SetActive(false);
                if (products[i].Type == ProductType.Cash)
                {
                    // 일본판은 캐시 - 머니 구조로 변경
                    var isJapan = ZenviRen.UI.Shop.ShopHelper.IsJapan();

                    // A Money product pairs with this Cash product when the money product's name
                    // is a substring of the cash product's name.
                    var moneyProduct = products.Find(product => product.Type == ProductType.Money && products[i].Name.Contains(product.Name));

                    var cash = products[i].Count;
                    var money = moneyProduct == null ? 0 : moneyProduct.Count;
                    // Take cash 100 and money 20. In Japan the count shows x100 and the bonus line
                    // shows "+ <translated bonus label> 20". Elsewhere the bonus line stays hidden
                    // and the count shows x120.
                    if (isJapan && money > 0)
                    {
                        FontManager.CheckDefaultFont(productView.CountText).text = $"x{products[i].Count}";

                        productView.BonusText.SetActive(true);
                        FontManager.CheckDefaultFont(productView.BonusText).text = string.Format("+ {0} {1}", ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus"), money);
                    }
                    else
                    {
                        FontManager.CheckDefaultFont(productView.CountText).text = $"x{cash + money}";
                    }
                }
            }
        }
    } // class ShopItem_CosmicCluster
} // namespace ZenviRen.UI.Shop
