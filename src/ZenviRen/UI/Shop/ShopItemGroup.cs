/*
 * Builds and runs one shop section of the UI. InitTitle sets the localized title, an optional
 * comment, the player's balance in a price currency and the refresh button. InitItemList picks a
 * prefab for each item from the shop type and its first product, instantiates it into a grid and
 * indexes it. Update rewrites the comment every frame as an hours/minutes countdown to nextDay,
 * which SetRefreshData derives. Purchase completions arrive as CompleteBuyShopItem messages and
 * are matched against the indexed item data, and a confirmed refresh click dispatches
 * ResetShopItem, so InitTitle has to run before the refresh button can act.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using static ZenviRen.UI.Shop.ShopMessage;
using EvtaRel;
using SELRINOR.Network;
using SilvervineServerEngine;
using IxmeZa;

namespace ZenviRen.UI.Shop
{
    public partial class ShopItemGroup : MVUIPartBehaviour
    {
        /// <summary>
        /// Fixed prefix joined with an item's ToyProductId to form the key under which store-bought
        /// items are indexed in shopItemDatas, so a CompleteBuyShopItem carrying that full id as
        /// ProductId can find them.
        /// </summary>
        internal const string IN_APP_PURCHASE = "com.cyletix.melvezo.marvelbattlelines_";
        [SceneObject("./TitleText")]
        private Text titleText;
        [SceneObject("./CommentText")]
        private Text commentText;
        [SceneObject("./Button_Refresh")]
        private Button refreshButton;
        [SceneObject("./Button_Refresh/Button/Text/Text_Price")]
        private Text refreshCostText;
        [SceneObject("./Button_Refresh/Button/TextDisable/Text_Price")]
        private Text refreshCostDisabledText;
        [SceneObject("./Button_Refresh/Button/MoneyIcon")]
        private StateSelector_V3 refreshCostIconSelector;
        /// <summary>
        /// Both fitters are switched off and on at the end of InitItemList so the whole group and
        /// its grid resize after the items are rebuilt.
        /// </summary>
        [SceneObject("./")]
        private ContentSizeFitter shopGroupSizeFitter;
        [SceneObject("./ItemGroup")]
        private ContentSizeFitter itemGroupSizeFitter;
        /// <summary>
        /// Parent of every item view; InitItemList overwrites its cellSize with each instantiated
        /// prefab's size, so the last built item decides the size of every cell.
        /// </summary>
        [SceneObject("./ItemGroup")]
        private GridLayoutGroup itemGroupGrid;
        [SceneObject("./CostGroup/RewardIcon")]
        private StateSelector_V3 costIcon;
        [SceneObject("./CostGroup/Text_Cost")]
        private Text costText;

        /// <summary>
        /// InitItemList appends the chosen prefab name to this path before loading it through
        /// BundleResources.
        /// </summary>
        const string PREFAB_PATH = "Prefabs/UI/";
        private string myShopType;
        /// <summary>
        /// Format string for the comment text; Update fills {0} with the hours and {1} with the
        /// minutes left until nextDay.
        /// </summary>
        private string comment;

        RefreshData refreshData;
        /// <summary>
        /// UTC moment one day after the refresh row's start date; it stays null until
        /// SetRefreshData runs with non-null refreshData, and while null both the countdown and the
        /// refresh click do nothing.
        /// </summary>
        DateTime? nextDay;
        /// <summary>
        /// Price of the next refresh, chosen in SetRefreshData and shown as the third value in the
        /// confirmation dialog.
        /// </summary>
        int refreshPrice;


        /// <summary>
        /// Localization keys per shop type, filled in Awake; InitTitle indexes it directly, so a
        /// shop type missing here throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, string> titleNames;

        /// <summary>
        /// Item views keyed by ShopItemData.Name, read by FindItemByName.
        /// </summary>
        Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();
        /// <summary>
        /// Item data keyed by item name, or by IN_APP_PURCHASE plus ToyProductId for store items;
        /// OnHandle uses it to recognise purchases belonging to this group.
        /// </summary>
        Dictionary<string, ShopItemUIData> shopItemDatas = new Dictionary<string, ShopItemUIData>();
        /// <summary>
        /// Inputs for the refresh button: Row supplies startDate and refreshCount, Data supplies
        /// the slash-separated price list, the maximum count and the currency, and IsUserRefresh
        /// decides whether manual refresh is offered at all.
        /// </summary>
        public class RefreshData
        {
            public ShopRow Row { get; set; }
            public ShopData Data { get; set; }
            public bool IsUserRefresh { get; set; }
        }

        protected override void Awake()
        {
            base.Awake();
            titleNames = new Dictionary<string, string>
            {
                {ShopType.Tutorial, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/035AAD69"},
                {ShopType.NewArrivals, "ShopUI/Tab/New"},
                {ShopType.GemRecharge, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/1DFA8DF8"},
                {ShopType.GoldRecharge, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/7EF25747"},
                {ShopType.SpecialOps, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/3B55EB59"},
                {ShopType.Trial, "Text/InfinityMode/ModeName"},
                {ShopType.RChallenge, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/Challenge"},
                {ShopType.Arena, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/Arena"},
                {ShopType.PersonalChest, "Text/Shop/PersonalChestTitle"},
                {ShopType.CardPack, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/035AAD69"},
                {ShopType.MonthlyPackage, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/37BC4F99"},
                {ShopType.SpecialCardDeal, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/38657755"},
                {ShopType.PremiumCardDeal, "Text/Shop/PremiumCardDealTitle"},
                {ShopType.NewSpecialOffer, "Text/Shop/NewSpecialOfferTitle"},
                {ShopType.Package, "Text/Shop/PackageTitle"},
                {ShopType.SpecialOffer, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/BD83C943"},
                {ShopType.DailyOffer, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/D0F00FE3"},
                {ShopType.DevOnly, "Text/_workbench_dev00001_3/Canvas/OptionPopup/Frame/ContentsGroup/Dev/TitleText/029DA329"},
            };

            // Both start hidden; InitTitle and SetRefreshData decide later whether they are shown.
            refreshButton.SetActive(false);
            commentText.SetActive(false);
            refreshButton.onClick.AddListener(OnClickRefreshButton);
        }
        /// <summary>
        /// Runs every frame but only changes text while both a comment format and a deadline exist.
        /// TimeSpan.Hours drops whole days, so 1 day, 2 hours and 5 minutes left shows as 2 and 5.
        /// </summary>
        void Update()
        {
            if (false == comment.IsNullOrEmpty() && nextDay.HasValue)
            {
                DateTime next = nextDay.Value;
                DateTime current = DateTime.UtcNow;
                // Once the deadline has passed the text is no longer updated and keeps its last
                // value.
                if (next >= current)
                {
                    TimeSpan timeSpan = next - current;
                    commentText.CheckDefaultFont().text = string.Format(comment, timeSpan.Hours, timeSpan.Minutes);
                }
            }
        }

        [Melvezo.Handler]
        private void OnHandle(CompleteBuyShopItem msg)
        {
            // A non-null ProductId is the key for store purchases and matches the
            // IN_APP_PURCHASE-prefixed entries; otherwise the shop item name is used. A message
            // for an item not indexed in this group does nothing here.
            string key = (msg.ProductId ?? msg.ShopItemData.Name);
            ShopItemUIData data = null;
            if (shopItemDatas.TryGetValue(key, out data))
            {
                // The group for the purchased item's shop is asked to refresh before the reward
                // presentation is shown.
                var ev = new ShopSceneModule.RefreshGroup();
                ev.ShopType = data.ShopItemData.ShopName;
                ev.Dispatch();
                AfterPurchase(data.ShopItemData);
            }
        }
        /// <summary>
        /// Random boxes and personal chests get no popup here. Other items without a ToyProductId
        /// show the rewards popped from the mail module under their name, skipping the
        /// presentation, while store items open the mailbox popup instead.
        /// </summary>
        private void AfterPurchase(ShopItemData data)
        {
            ProductData productData = data.GetFirst();

            if (productData.Type != ProductType.RandomBox && productData.Type != ProductType.PersonalChest)
            {
                if (data.ToyProductId.IsNullOrEmpty())
                {
                    var mailModule = GameSystem.FindModule<MailModule>();
                    new ModalModule.OpenMailRewardCall()
                    {
                        RewardKey = "SHOP_ITEM_PURCHASED",
                        RewardDataList = mailModule.PopItemPurchased(data.Name),
                        IsSkipPresentation = true
                    }.Dispatch();
                }
                else
                {
                    new ModalModule.OpenMailBoxPopup().Dispatch();
                }
            }
        }

        /// <summary>
        /// When shopPriceType is given, the cost group shows the player's balance in that currency;
        /// if the money query fails the cost group keeps whatever visibility it had. The comment is
        /// shown raw here and is replaced by Update with a formatted countdown once nextDay is
        /// known.
        /// </summary>
        public void InitTitle(string shopType, string comment_, RefreshData refresh, string shopPriceType = null)
        {
            myShopType = shopType;
            comment = comment_;
            refreshData = refresh;
            titleText.SetTextTranslator(titleNames[shopType]);
            commentText.SetActive(comment.IsNullOrEmpty() == false);
            commentText.CheckDefaultFont().text = comment;

            if (shopPriceType != null)
            {
                var query = new MoneyModule.GetMoneyQuery(shopPriceType);
                if (query.Query())
                {
                    costGroup.SetActive(true);
                    costIcon.Set(shopPriceType);
                    costText.CheckDefaultFont().text = query.Money.ToString();
                }
            }
            else
            {
                costGroup.SetActive(false);
            }

            // Called last so the refresh button reflects the refreshData stored just above.
            SetRefreshData();
        }


        /// <summary>
        /// Rebuilds the grid from scratch: old views and both indexes are cleared first, so a
        /// second call replaces the items instead of adding to them.
        /// </summary>
        public void InitItemList(string shopType, List<ShopItemUIData> itemDataQueue)
        {
            items.Clear();
            itemGroupGrid.transform.ClearChildren();
            shopItemDatas.Clear();

            foreach (var item in itemDataQueue)
            {
                string shopItemRes = string.Empty;
                if (shopType != null)
                {
                    // The switch maps shop types to prefab families; 11 means no mapping, which
                    // leaves shopItemRes empty so the item is skipped. A null shopType skips every
                    // item.
                    int typeIndex = -1;
                    if ((typeIndex = shopType switch
                    {
                        ShopType.GemRecharge => 0,
                        ShopType.GoldRecharge => 1,
                        ShopType.SpecialOps => 2,
                        ShopType.Challenge => 2,
                        ShopType.RChallenge => 2,
                        ShopType.Arena => 2,
                        ShopType.PersonalChest => 3,
                        ShopType.CardPack => 4,
                        ShopType.NewArrivals => 4,
                        ShopType.DailyOffer => 5,
                        ShopType.SpecialCardDeal => 6,
                        ShopType.PremiumCardDeal => 6,
                        ShopType.NewSpecialOffer => 7,
                        ShopType.SpecialOffer => 9,
                        ShopType.Package => 8,
                        ShopType.MonthlyPackage => 8,
                        ShopType.DevOnly => 10,
                        ShopType.Tutorial => 10,
                        _ => 11
                    }) != 11)
                    {
                        switch (typeIndex)
                        {
                            case 0:
                            case 1:
                                shopItemRes = "ShopItem_Recharge_V2";
                                break;
                            case 2:
                                // Mode shops use the card layout when the first product is a card
                                // or a card pack, and the normal layout otherwise.
                                if (item.ShopItemData.GetFirst().Type == ProductType.Card || item.ShopItemData.GetFirst().Type == ProductType.CardPack)
                                {
                                    shopItemRes = "ShopItem_Mode_Card_V2";
                                }
                                else
                                {
                                    shopItemRes = "ShopItem_Mode_Normal_V2";
                                }
                                break;
                            case 3:
                                // A personal chest whose product count is above one is skipped
                                // entirely; a single chest gets the chest prefab only if the
                                // repository knows its name, otherwise the empty resource name
                                // skips it.
                                if (item.ShopItemData.ProductDatas[0].Count > 1)
                                {
                                    continue;
                                }
                                else
                                {
                                    var personalChestResult = RandomBoxDataRepository.GetPersonalChest(item.ShopItemData.ProductDatas[0].Name);
                                    if (personalChestResult != null)
                                    {
                                        shopItemRes = "ShopItem_PersonalChest";
                                    }
                                }
                                break;
                            case 4:
                                // Same rule for card packs and new arrivals: a count above one is
                                // skipped, and a random box the repository does not know leaves
                                // the item unrendered.
                                if (item.ShopItemData.ProductDatas[0].Count > 1)
                                {
                                    continue;
                                }
                                else
                                {
                                    var randomBoxResult = RandomBoxDataRepository.GetRandomBoxData(item.ShopItemData.ProductDatas[0].Name);
                                    if (randomBoxResult != null)
                                    {
                                        // Random boxes that list pickup cards use the event layout
                                        // instead of the plain one.
                                        if (randomBoxResult.GetPickupCardNameList().Count > 0)
                                        {
                                            shopItemRes = "ShopItem_EventRandomBox";
                                        }
                                        else
                                        {
                                            shopItemRes = "ShopItem_RandomBox_V2";
                                        }
                                    }
                                }
                                break;
                            case 5:
                                // Daily offers choose a layout from the first product: card or
                                // card pack, random box, or anything else.
                                if (item.ShopItemData.GetFirst().Type == ProductType.Card || item.ShopItemData.GetFirst().Type == ProductType.CardPack)
                                {
                                    shopItemRes = "ShopItem_Daily_Card_V2";
                                }
                                else if (item.ShopItemData.GetFirst().Type == ProductType.RandomBox)
                                {
                                    shopItemRes = "ShopItem_RandomBox_V2";
                                }
                                else
                                {
                                    shopItemRes = "ShopItem_Daily_Normal_V2";
                                }
                                break;
                            case 6:
                                shopItemRes = "ShopItem_SpecialCardDeal_V2";
                                break;
                            case 7:
                                shopItemRes = "ShopItem_CosmicCluster_V2";
                                break;
                            case 8:
                                shopItemRes = "ShopItem_Package_V2";
                                break;
                            case 9:
                                shopItemRes = "ShopItem_CosmicCluster_V2";
                                break;
                            case 10:
                                shopItemRes = "ShopItem_RandomBox_V2";
                                break;
                        }
                    }
                    else
                    {
                        shopItemRes = string.Empty;
                    }
                }

                // An empty resource name means the item was skipped above, so nothing is indexed
                // for it and neither FindItemByName nor OnHandle will see it.
                if (shopItemRes.Length > 0)
                {
                    BaseShopItem shopItemPrefab = BundleResources.Load<BaseShopItem>(PREFAB_PATH + shopItemRes);
                    if (null != shopItemPrefab)
                    {
                        // The view is created under this object so SetData runs on a live
                        // instance, and is then moved into the grid.
                        var shopItem = Instantiate(shopItemPrefab, transform);
                        shopItem.SetData(item);

                        // Cells take the prefab's own rect size; for example, a 300 by 420 item
                        // sets 300 by 420 cells.
                        Vector2 size = shopItem.GetComponent<RectTransform>().rect.size;
                        this.itemGroupGrid.cellSize = new Vector2(size.x, size.y);

                        shopItem.transform.SetParent(this.itemGroupGrid.transform);
                        // The suffix gives each view a GameObject name that includes its item
                        // name.
                        shopItem.name += "_" + item.ShopItemData.Name;

                        // Dictionary.Add throws on a repeated ShopItemData.Name, which stops the
                        // rebuild partway through.
                        items.Add(item.ShopItemData.Name, shopItem.gameObject);
                        if (item.ShopItemData.ToyProductId.IsNullOrEmpty())
                        {
                            shopItemDatas.Add(item.ShopItemData.Name, item);
                        }
                        else
                        {
                            // Several items can share one store product; only the first of them is
                            // kept under that key.
                            if (shopItemDatas.ContainsKey(IN_APP_PURCHASE + item.ShopItemData.ToyProductId) == false)
                            {
                                shopItemDatas.Add(IN_APP_PURCHASE + item.ShopItemData.ToyProductId, item);
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("Prefab Instantiate Failed : " + PREFAB_PATH + shopItemRes);
                    }
                }
            }

            // Switching each fitter off and on marks its layout for a rebuild, inner grid first
            // and then the whole group, so the new children are measured.
            itemGroupSizeFitter.enabled = false;
            itemGroupSizeFitter.enabled = true;
            shopGroupSizeFitter.enabled = false;
            shopGroupSizeFitter.enabled = true;
        }

        /// <summary>
        /// Returns null when no view was built for that name.
        /// </summary>
        public GameObject FindItemByName(string itemName)
        {
            GameObject item = null;
            items.TryGetValue(itemName, out item);
            return item;
        }

        /// <summary>
        /// nextDay is computed even when manual refresh is off, so the comment countdown still
        /// runs; only the button depends on IsUserRefresh and on the currency being readable.
        /// </summary>
        void SetRefreshData()
        {
            if (refreshData == null)
            {
                refreshButton.SetActive(false);
                return;
            }
            var serverData = GameSystem.FindModule<ServerDataModule>();
            TimezoneOffset timezoneOffset = serverData.User.Account.TryRead().timezoneOffset;

            // startDate is read as a timestamp in the account's timezone offset, one day is added,
            // and the result is turned into a UTC DateTime so it can be compared with
            // DateTime.UtcNow.
            nextDay = (refreshData.Row.startDate.ToTimestamp(timezoneOffset) + TimeSpan.FromDays(1)).ToDateTime(Timezone.UTC);

            if (false == refreshData.IsUserRefresh)
            {
                refreshButton.SetActive(false);
                return;
            }


            var row = refreshData.Row;
            var item = refreshData.Data;

            // 갱신하기 아이콘 및 금액 설정
            var list = item.RefreshPrice.Split('/').Select(int.Parse).ToList();
            // The prices form a slash-separated list indexed by how many refreshes were used,
            // capped at the last tier. With "10/20/40", RefreshMaxCount 3 and refreshCount 5, the
            // index is min(5, 2) = 2, giving 40.
            int index = Math.Min(row.refreshCount, item.RefreshMaxCount - 1);
            refreshPrice = list[index];

            bool purchasePossible;
            string moneyType = item.RefreshMoneyType;
            var query = new MoneyModule.GetMoneyQuery(moneyType);

            if (query.Query())
            {
                // When the balance is too low the button stays visible but cannot be clicked, and
                // the price is written to the disabled label instead.
                purchasePossible = refreshPrice <= query.Money;
            }
            else
            {
                // If the currency cannot be read the button is hidden rather than showing an
                // unknown affordability.
                Trace.Error("SerRefreshData() - INVALID_MONEY");
                refreshButton.SetActive(false);
                return;
            }

            refreshButton.SetActive(true);
            refreshButton.interactable = purchasePossible;
            refreshCostIconSelector.Set(moneyType);

            if (purchasePossible)
            {
                refreshCostText.CheckDefaultFont().text = refreshPrice.ToString();
            }
            else
            {
                refreshCostDisabledText.CheckDefaultFont().text = refreshPrice.ToString();
            }
        }

        void OnClickRefreshButton()
        {
            // Clicks are ignored when no deadline was computed or manual refresh is off, and the
            // module's RefreshQuery can still refuse.
            if (nextDay.HasValue == false || refreshData.IsUserRefresh == false)
            {
                return;
            }

            var checkRefreshPossible = new ShopSceneModule.RefreshQuery(myShopType);
            if (checkRefreshPossible.Query() == false)
            {
                return;
            }

            string confirmMessage = LocalizationDataRepository.TranslateText("Text/Shop/Refresh");
            // The time left fills the dialog's hours and minutes placeholders, and refreshPrice is
            // the third argument.
            var time = nextDay.Value - DateTime.UtcNow;
            new ModalModule.OpenDialogueMessage
            {
                Description = string.Format(confirmMessage, time.Hours, time.Minutes, refreshPrice),

                //확인 문구
                ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes"),
                CancelText = LocalizationDataRepository.TranslateText("Text/Button/No"),
                OnConfirmAction = () =>
                {
                    // The reset is dispatched only on confirm; cancelling does nothing.
                    var command = new ResetShopItem();
                    command.ShopName = myShopType;
                    command.Dispatch();
                }
            }.Dispatch();

            // 버튼 Sound
            SoundModule.PlayUISound(UISound.Click, refreshButton);
        }
    }
}
