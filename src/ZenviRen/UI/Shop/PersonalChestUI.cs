/*
 * Shows a personal chest shop popup where the player buys card packs drawn from a fixed pool and
 * sees how many cards of each kind remain. The Show message stores two shop items, the chest
 * definition, the remaining counts and the owned cards, then builds the banner, the card grids and
 * the prices. Update messages replace only the counts and owned cards and refresh the existing
 * grids in place, so Show must have run first. Buying dispatches a purchase message whose callback
 * plays the card reveal and then opens the mail reward. Reset asks for confirmation and sends
 * ResetChest outward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Localization;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using static ZenviRen.MoneyModule;
using ZenviRen.Protocol;
using Melvezo;
using DG.Tweening;
using static ZenviRen.UI.Modal.ModalModule;
using ZenviRen.UI.Modal;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen.UI.MVLayoutGroup;
using ZenviRen.UI.StateSelector;
using static ZenviRen.UI.UIHistoryModule;
using ZenviRen.Sound;

namespace ZenviRen.UI.Shop
{
    public partial class PersonalChestUI : MVUIPartBehaviour
    {
        #region Message

        /// <summary>
        /// Opens the popup; both shop items and the chest data are kept and reused by every later
        /// refresh and button.
        /// </summary>
        public class Show : MessageBase
        {
            public ShopItemUIData ShopItemUIData1;
            public ShopItemUIData ShopItemUIData2;
            public RandomBoxPersonalChestData PersonalChestData;
            public Dictionary<string, int> RemainCardCountDic;
            public List<CardRow> MyCardList;
        }

        /// <summary>
        /// Sent after the chest contents change; it carries fresh counts but no shop items, so the
        /// prices and banner stay as Show set them.
        /// </summary>
        public class Update : MessageBase
        {
            public Dictionary<string, int> RemainCardCountDic;
            public List<CardRow> MyCardList;
        }

        /// <summary>
        /// Sent by this popup when the user confirms a reset; it carries the first shop item.
        /// </summary>
        public class ResetChest : MessageBase
        {
            public ShopItemUIData ShopItemUIData;
        }

        #endregion

        #region Variable

        [SceneObject("./")]
        CanvasGroup canvasGroup;
        [SceneObject("./")]
        PopupUIAnimation popupUIAnimation;
        [SceneObject("./CardSwipeViewer")]
        private CardSlideViewer cardSlideViewer;
        [SceneObject("./MoneyGroup/MoneyIcon")]
        private StateSelector_V3 moneyIcon;
        [SceneObject("./MoneyGroup/ValueText")]
        private Text moneyText;
        [SceneObject("./Button_ProbabilityView")]
        private Button probabilityButton;
        [SceneObject("./Button_Reset")]
        private Button resetButon;
        [SceneObject("./NumberOfCardsGroup")]
        private MVGridLayoutGroup cardCountGroup;
        [SceneObject("./Text_RemainingCardPack")]
        private Text packCountText;
        [SceneObject("./HintButton")]
        private Button hintButton;
        [SceneObject("./Button_Buy1")]
        private Button buy1Button;
        [SceneObject("./CurrentPrice_Buy1/Text_Price")]
        private Text buy1PriceText;
        [SceneObject("./CurrentPrice_Buy1/MoneyIcon")]
        private StateSelector_V3 buy1MoneyIcon;
        [SceneObject("./Button_Buy2")]
        private Button buy2Button;
        [SceneObject("./CurrentPrice_Buy2/Text_Price")]
        private Text buy2PriceText;
        [SceneObject("./CurrentPrice_Buy2/MoneyIcon")]
        private StateSelector_V3 buy2MoneyIcon;
        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;
        [SceneObject("./MainCardGroup")]
        private Transform mainCardGroup;
        [SceneObject("./ItemSample")]
        private PersonalChestScrollItem itemSample;
        /// <summary>
        /// The two purchase options; UpdateUI reads ShopPriceType, ShopPrice and ProductDatas[0]
        /// from each, and the money shown always uses the first one's price type.
        /// </summary>
        private ShopItemUIData shopItemUIData1;
        private ShopItemUIData shopItemUIData2;
        private RandomBoxPersonalChestData personalChestData;
        /// <summary>
        /// Remaining counts as last received, keyed by card name; RemainCardCountDic fills in zero
        /// for chest cards missing here.
        /// </summary>
        private Dictionary<string, int> remainCardCountDic;
        private List<CardRow> myCardList;
        // 남은 카드 개수
        private List<Text> remainCardCountList;
        // 스크롤 목록
        private List<PersonalChestScrollItem> mainItemList = new List<PersonalChestScrollItem>();
        /// <summary>
        /// Pages of up to six cards each; the main pages are Epic or rarer and the sub pages feed
        /// the virtualized scroll.
        /// </summary>
        private List<PersonalChestScrollData> mainDataList = new List<PersonalChestScrollData>();
        private List<PersonalChestScrollData> subDataList = new List<PersonalChestScrollData>();
        #endregion
        #region Initialize

        protected override void Awake()
        {
            base.Awake();
            // Collected once; UpdateUI expects one Text per child of cardCountGroup in the same
            // order, one for each rarity.
            remainCardCountList = new List<Text>(cardCountGroup.GetComponentsInChildren<Text>());
            
            hintButton.onClick.AddListener(OnClickHintButton);
            probabilityButton.onClick.AddListener(OnClickProbabilityButton);
            resetButon.onClick.AddListener(OnClickResetButon);
            // Each listener plays the click sound and then buys its own shop item.
            buy1Button.onClick.AddListener(() => {
                SoundModule.PlayUISound(UISound.Click, resetButon.gameObject);
                BuyItem(shopItemUIData1);
            });
            buy2Button.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, resetButon.gameObject);
                BuyItem(shopItemUIData2);
            });
            scrollRect.Init();
            // Stays hidden until a Show message arrives.
            gameObject.SetActive(false);
        }

        [Handler]
        IEnumerator Handler(Show msg)
        {
            gameObject.SetActive(true);
            // Kept invisible until the data is filled in, so the popup never shows empty or stale
            // contents.
            canvasGroup.alpha = 0;
            yield return WaitFor.OnDisplaying();
            // Waits one more frame after display before touching layout.
            yield return null;

            shopItemUIData1 = msg.ShopItemUIData1;
            shopItemUIData2 = msg.ShopItemUIData2;
            personalChestData = msg.PersonalChestData;
            remainCardCountDic = msg.RemainCardCountDic;
            myCardList = msg.MyCardList;
            // 배너에 보여줄 카드 목록 셋팅
            var cardList = personalChestData.CardCountDic.Keys.Select(x => CardDataRepository.GetCardData(x)).Where(x => x.rarity == CardRarity.Epic).Where(x => x.cardType.IsCharacterCard()).ToList();
            // The banner shows only Epic character cards from the chest pool, so it can be given
            // an empty list.
            cardSlideViewer.Initialize(cardList);

            // The grids are built before UpdateUI, because UpdateUI calls UpdateScroll, which
            // indexes into the pages built here.
            InitializeScroll();
            UpdateUI();
            cardCountGroup.UpdateAlign();

            new PushHistory()
            {
                Name = "PersonalChest",
                NameKey = shopItemUIData1.ShopItemData.DisplayNameKey,
                OnBack = () => {
                    // Back hides with the animation and only deactivates and refreshes the history
                    // once it has finished.
                    popupUIAnimation.Hide().onComplete += () => {
                        gameObject.SetActive(false);
                        new CallUpdateHistory().Dispatch();
                    };
                },
                IsHideBackButton = false
            }.Dispatch();
            canvasGroup.alpha = 1;
            popupUIAnimation.Show();
        }

        #endregion
        #region Method

        [Handler]
        void Handler(Update msg)
        {
            // Only counts and owned cards change; the page structure from InitializeScroll is
            // reused as it is.
            remainCardCountDic = msg.RemainCardCountDic;
            myCardList = msg.MyCardList;

            UpdateUI();
        }

        void UpdateUI()
        {
            // 보유 카드 카운트
            var remainCardCountDic = RemainCardCountDic();
            // Adds up the remaining cards per rarity and hides that rarity's slot when none are
            // left.
            foreach (var cardRarity in CardRarity.Values)
            {
                int count = 0;
                foreach (var pair in remainCardCountDic.Where(x =>
                    CardDataRepository.GetCardData(x.Key).rarity == cardRarity))
                {
                    count += pair.Value;
                }

                // Slots run in reverse order: with 4 texts, rarity Order 0 goes to index 3 and
                // Order 3 to index 0.
                var index = remainCardCountList.Count - 1 - cardRarity.Order;
                cardCountGroup.transform.GetChild(index).SetActive(count > 0);
                remainCardCountList[index].text = count.ToString();
            }

            // 총 개수
            var totalCount = 0;
            foreach (var count in remainCardCountDic.Values)
            {
                totalCount += count;
            }

            // The maximum is the full chest size, so totalCount equals maxCardCount only when no
            // card has been drawn.
            var maxCardCount = 0;
            foreach (var count in personalChestData.CardCountDic.Values)
            {
                maxCardCount += count;
            }

            UpdateScroll();

            packCountText.text = $"{totalCount} / {maxCardCount}";
            // Reset is possible only after at least one card has left the chest.
            resetButon.interactable = totalCount < maxCardCount;

            var moneyQuery = new GetMoneyQuery(shopItemUIData1.ShopItemData.ShopPriceType);
            // If the query fails the money counts as 0, which disables both buy buttons.
            var money = moneyQuery.Query() ? moneyQuery.Money : 0;

            moneyIcon.Set(shopItemUIData1.ShopItemData.ShopPriceType);
            moneyText.text = money.ToString();

            var packCount =
                RandomBoxDataRepository.GetPersonalChestCount(personalChestData.ChestName);
            var price = shopItemUIData1.ShopItemData.ShopPrice;
            // Cards taken per purchase: for example, a product count of 10 and 5 packs gives 50,
            // so the button needs at least 50 cards still in the chest.
            var addCount = shopItemUIData1.ShopItemData.ProductDatas[0].Count * packCount;
            buy1ButtonText.SetStringFormatArgs(addCount);
            buy1ButtonText.ApplyTranslate();
            buy1MoneyIcon.Set(shopItemUIData1.ShopItemData.ShopPriceType);
            buy1PriceText.text = shopItemUIData1.ShopItemData.ShopPrice.ToString();
            // Buying needs a price, enough money and enough remaining cards.
            buy1Button.interactable = price != null && money >= price && totalCount >= addCount;

            var price2 = shopItemUIData2.ShopItemData.ShopPrice;
            var addCount2 = shopItemUIData2.ShopItemData.ProductDatas[0].Count * packCount;
            buy2ButtonText.SetStringFormatArgs(addCount2);
            buy2ButtonText.ApplyTranslate();
            buy2MoneyIcon.Set(shopItemUIData2.ShopItemData.ShopPriceType);
            buy2PriceText.text = shopItemUIData2.ShopItemData.ShopPrice.ToString();
            buy2Button.interactable = price2 != null && money >= price2 && totalCount >= addCount2;
        }

        void BuyItem(ShopItemUIData shopItemUIData)
        {
            // The callback is handed to the purchase message, and everything inside it runs only
            // when that message calls it back.
            new ShopMessage.BuyShopItem(shopItemUIData, () =>
            {
                var mailModule = GameSystem.FindModule<MailModule>();
                // The purchased rewards are taken from the mail module by item name, and their
                // product names become the cards shown in the reveal.
                var rewards = mailModule.PopItemPurchased(shopItemUIData.ShopItem.itemName);
                var cardNameList = rewards.Select(x => x.ProductName).ToList();
                var cardPackData = new RandomBoxCardPackData()
                {
                    RandomBoxKey = shopItemUIData.ShopItemData.Name
                };
                Action onComplete = () => {
                    // The shop refresh always uses the first item's shop name, whichever pack was
                    // bought.
                    new ShopSceneModule.RefreshGroup() { ShopType = shopItemUIData1.ShopItemData.ShopName }.Dispatch();
                    new OpenMailRewardCall()
                    {
                        RewardKey = "SHOP_ITEM_PURCHASED",
                        RewardDataList = rewards,
                        IsSkipPresentation = true
                    }.Dispatch();
                };
                // The reward mail opens only after the reveal presentation completes, with its own
                // presentation skipped.
                new Presentation.ShowRandomBox() { CardNames = cardNameList, CardPackData = cardPackData, SkipIntro = false, OnComplete = onComplete }.Dispatch();
            }).Dispatch();
        }

        void InitializeScroll()
        {
            // Clears everything first, so each Show rebuilds the grids from scratch.
            mainItemList.Clear();
            mainDataList.Clear();
            subDataList.Clear();

            var remainCardCountDic = RemainCardCountDic();
            // Epic and rarer cards go to the fixed main group, and lower rarities go to the scroll
            // list.
            var mainList = remainCardCountDic.Where(x =>
                CardDataRepository.GetCardData(x.Key).rarity.Order >= CardRarity.Epic.Order).ToList();
            var subList = remainCardCountDic.Where(x =>
                CardDataRepository.GetCardData(x.Key).rarity.Order < CardRarity.Epic.Order).ToList();
            mainDataList.AddRange(ToScrollDataList(mainList));
            subDataList.AddRange(ToScrollDataList(subList));
            mainCardGroup.ClearChildren();
            foreach (var mainData in mainDataList)
            {
                // Each main page is a real copy of the hidden sample item; the sub pages are
                // handed to the scroll rect instead.
                var itemInstance = Instantiate(itemSample, mainCardGroup);
                itemInstance.SetActive(true);
                itemInstance.SetData(mainData);
                mainItemList.Add(itemInstance);
            }

            scrollRect.SetData(subDataList);
        }

        void UpdateScroll()
        {
            var remainCardCountDic = RemainCardCountDic();
            var mainList = remainCardCountDic.Where(x =>
                CardDataRepository.GetCardData(x.Key).rarity.Order >= CardRarity.Epic.Order).ToList();
            var subList = remainCardCountDic.Where(x =>
                CardDataRepository.GetCardData(x.Key).rarity.Order < CardRarity.Epic.Order).ToList();
            // Card i sits in page i / 6 at slot i % 6; for example card 13 is page 2, slot 1. This
            // relies on the chest keys coming back in the same order and number as when
            // InitializeScroll built the pages.
            for (var i = 0; i < mainList.Count; i++)
            {
                mainDataList[i / 6].CardInfoList[i % 6].RemainCount = mainList[i].Value;
                mainDataList[i / 6].CardInfoList[i % 6].IsMyCard = myCardList.Exists(row => row.cardName.RawValue == mainList[i].Key);
            }
            for (var i = 0; i < subList.Count; i++)
            {
                subDataList[i / 6].CardInfoList[i % 6].RemainCount = subList[i].Value;
                subDataList[i / 6].CardInfoList[i % 6].IsMyCard = myCardList.Exists(row => row.cardName.RawValue == subList[i].Key);
            }
            // Main items do not redraw on their own, so each gets its page again.
            for (var i = 0; i < mainItemList.Count; i++)
            {
                mainItemList[i].SetData(mainDataList[i]);
            }

            scrollRect.UpdateItemList();
        }

        Dictionary<string, int> RemainCardCountDic()
        {
            // Starts from the chest's full key set, so only chest cards appear, and a card with no
            // received count shows 0. Keys found only in the received counts are dropped.
            var remainCardCountDic = new Dictionary<string, int>(personalChestData.CardCountDic);
            foreach (var key in personalChestData.CardCountDic.Keys)
            {
                var remainValue = this.remainCardCountDic.ContainsKey(key) ? this.remainCardCountDic[key] : 0;
                remainCardCountDic[key] = remainValue;
            }
            return remainCardCountDic;
        }

        List<PersonalChestScrollData> ToScrollDataList(List<KeyValuePair<string, int>> targetList)
        {
            var result = new List<PersonalChestScrollData>();
            PersonalChestScrollData scrollData = null;
            // Consumes the list passed in by removing its head each turn, so callers pass a fresh
            // copy; 14 cards give pages of 6, 6 and 2.
            while (targetList.Count > 0)
            {
                if (scrollData == null)
                {
                    scrollData = new PersonalChestScrollData();
                }
                else if (scrollData.CardInfoList.Count == 6)
                {
                    result.Add(scrollData);
                    scrollData = new PersonalChestScrollData();
                }

                var data = targetList[0];
                scrollData.CardInfoList.Add(new PersonalChestScrollData.CardInfo
                {
                    CardName = data.Key,
                    TotalCount = personalChestData.CardCountDic[data.Key],
                    RemainCount = data.Value,
                    IsMyCard = myCardList.Exists(row => row.cardName.RawValue == data.Key)
                });
                targetList.RemoveAt(0);
            }
            // With an empty list the loop never runs, and the result holds a single null entry.
            result.Add(scrollData);
            return result;
        }

        #endregion
        #region UI Action

        void OnClickHintButton()
        {
            SoundModule.PlayUISound(UISound.Click, resetButon.gameObject);
            var openDialogueMessage = new OpenDialogueMessage();
            // The hint text comes from a fixed localization key.
            openDialogueMessage.Description = LocalizationDataRepository.TranslateText(
                "Text/_workbench_ys37003_3/Canvas/PersonerChestUI/Frame/TitleGroup/Text_Comment/90160BC5");
            openDialogueMessage.ConfirmText =
                LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            openDialogueMessage.Dispatch();
        }

        void OnClickProbabilityButton()
        {
            SoundModule.PlayUISound(UISound.Click, resetButon.gameObject);
            // The first product of the first shop item is used as the random box key for the odds
            // text.
            var randomBox = RandomBoxDataRepository.GetRandomBoxData(shopItemUIData1.ShopItemData.ProductDatas[0].Name);
            var openDialogueMessage = new OpenDialogueMessage();
            openDialogueMessage.Description = LocalizationDataRepository.TranslateText(randomBox.ProbabilityTextKey);
            openDialogueMessage.ConfirmText =
                LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            openDialogueMessage.Dispatch();
        }

        void OnClickResetButon()
        {
            SoundModule.PlayUISound(UISound.Click, resetButon.gameObject);
            var openDialogueMessage = new OpenDialogueMessage();
            openDialogueMessage.Description =
                LocalizationDataRepository.TranslateText("Text/Shop/PersonalChestRestDesc");
            openDialogueMessage.ConfirmText =
                LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            openDialogueMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");
            // Only confirming sends the reset message; Cancel just closes the dialog.
            openDialogueMessage.OnConfirmAction = () =>
            {
                var msg = new ResetChest
                {
                    ShopItemUIData = shopItemUIData1
                };

                msg.Dispatch();
            };
            openDialogueMessage.Dispatch();
        }
        
        /// <summary>
        /// Plays the click sound and buys the first item, the same as the listener set up in Awake.
        /// </summary>
        void OnClickBuy1Button()
        {
            SoundModule.PlayUISound(UISound.Click, resetButon.gameObject);
            BuyItem(shopItemUIData1);
        }
        
        /// <summary>
        /// Plays the click sound and buys the second item, the same as the listener set up in
        /// Awake.
        /// </summary>
        void OnClickBuy2Button()
        {
            SoundModule.PlayUISound(UISound.Click, resetButon.gameObject);
            BuyItem(shopItemUIData2);
        }

        #endregion
    }
}
