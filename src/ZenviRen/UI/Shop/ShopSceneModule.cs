using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine;
using ZenviRen.Protocol;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Shop
{
    /// <summary>
    /// The shop screen (state Shop): a group of items per shop the user has, bought through
    /// ShopModule. A shop whose day is over is read again before any of its items is used
    /// (RefreshQuery answers false meanwhile).
    /// </summary>
    public class ShopSceneModule : Module
    {
        /// <summary>
        /// Whether the shop's items may be used: false while the shops are read again, or when
        /// the shop's day is over (which reads them again).
        /// </summary>
        public class RefreshQuery : QueryBase
        {
            public string ShopName;

            public RefreshQuery(string shopName)
            {
                ShopName = shopName;
            }
        }

        /// <summary>
        /// Draws the shop's group again from the user's data.
        /// </summary>
        public class RefreshGroup : MessageBase
        {
            public string ShopType;
        }

        /// <summary>
        /// The item of the same shop that sells many of the item's product at once (a box's "10+1").
        /// </summary>
        public class Gacha10ShopItemQuery : QueryBase
        {
            public string ShopItemName;
            [QueryReply] public ShopItemUIData ShopItemUIData;

            public Gacha10ShopItemQuery(string shopItemName)
            {
                ShopItemName = shopItemName;
            }
        }

        /// <summary>
        /// The shops in the order the screen shows them.
        /// </summary>
        static readonly string[] ShopOrder =
        {
            ShopType.Tutorial, ShopType.NewArrivals, ShopType.SpecialOffer, ShopType.NewSpecialOffer, ShopType.DailyOffer,
            ShopType.CardPack, ShopType.SpecialCardDeal, ShopType.PremiumCardDeal, ShopType.PersonalChest,
            ShopType.Package, ShopType.MonthlyPackage, ShopType.GemRecharge, ShopType.GoldRecharge,
            ShopType.SpecialOps, ShopType.Trial, ShopType.RChallenge, ShopType.Arena, ShopType.DevOnly,
        };

        /// <summary>
        /// The shops paid in money of their own, whose group shows how much of it the user has.
        /// </summary>
        static readonly string[] OwnMoneyShops = { ShopType.SpecialOps, ShopType.Trial, ShopType.RChallenge, ShopType.Arena };

        [Injection]
        ShopModule shopModule = null;
        [Injection]
        ServerDataModule serverData = null;

        /// <summary>
        /// The screen and its popups; the popups take their messages once they are in the scene.
        /// </summary>
        [SceneObject("Root/ShopCanvas/NotchSupport/ShopUI")]
        ShopUI shopUI = null;
        [SceneObject("Root/PopupCanvas/ShopDetailCardPopup")]
        ShopItemDetailPopup shopItemDetailPopup = null;
        [SceneObject("Root/PopupCanvas/RandomBoxDetailPopup")]
        RandomBoxDetailPopup randomBoxDetailPopup = null;
        [SceneObject("Root/PopupCanvas/SpecialCardDealPopup")]
        SpecialCardDealPopup specialCardDealPopup = null;
        [SceneObject("Root/PopupCanvas/DeckItemPopup")]
        DeckItemCardListPopup deckItemCardListPopup = null;

        readonly string initialShopType;
        readonly HashSet<string> shownGroups = new HashSet<string>();
        bool isReading;

        /// <summary>
        /// initialShopType: the group to show first; null for the top.
        /// </summary>
        public ShopSceneModule(string initialShopType = null)
        {
            this.initialShopType = initialShopType;
        }

        public override void OnRegistered()
        {
            base.OnRegistered();

            shopUI.Init();
            shopModule.Enter();
            ReadShops(() =>
            {
                if (!initialShopType.IsNullOrEmpty() && shownGroups.Contains(initialShopType))
                {
                    new ShopUI.MoveToCategory { ShopType = initialShopType }.Dispatch();
                }
            });
        }

        /// <summary>
        /// Reads the user's shops from the server and draws all of their groups anew.
        /// </summary>
        void ReadShops(Action onRead = null)
        {
            isReading = true;
            shopModule.ReadAll(specialOfferProductIds =>
            {
                isReading = false;
                new ShopUI.ClearShopGroup().Dispatch();
                shownGroups.Clear();
                foreach (var shopType in ShopOrder)
                {
                    DrawGroup(shopType);
                }
                if (onRead != null)
                    onRead();
            }, () =>
            {
                isReading = false;
            });
        }

        /// <summary>
        /// Adds the shop's group, or draws it again when it is shown; a shop with nothing on sale
        /// has none.
        /// </summary>
        void DrawGroup(string shopType)
        {
            var items = shopModule.GetShopItems(shopType);
            if (items.Count == 0)
            {
                if (shownGroups.Remove(shopType))
                    new ShopUI.RemoveShopGroup { ShopType = shopType }.Dispatch();
                return;
            }

            var row = shopModule.GetShop(shopType);
            var data = ShopDataRepository.Find(shopType);
            var refresh = new ShopItemGroup.RefreshData { Row = row, Data = data, IsUserRefresh = data != null };
            var costType = OwnMoneyShops.Contains(shopType) ? items[0].ShopItemData.ShopPriceType : null;

            if (shownGroups.Add(shopType))
                new ShopUI.AddShopGroup { ShopType = shopType, DataList = items, Refresh = refresh, CostType = costType }.Dispatch();
            else
                new ShopUI.UpdateShopGroup { ShopType = shopType, DataList = items, Refresh = refresh, CostType = costType }.Dispatch();
        }

        [Handler]
        bool OnHandle(RefreshQuery query)
        {
            if (isReading)
                return false;

            var row = shopModule.GetShop(query.ShopName);
            if (row != null && row.startDate < Today())
            {
                ReadShops();
                return false;
            }
            return true;
        }

        /// <summary>
        /// The shops' day today, in the user's timezone.
        /// </summary>
        EpochDate<EpochDateBorder.BorderShop> Today()
        {
            var now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            return EpochDate<EpochDateBorder.BorderShop>.FromTimestamp(now, serverData.User.Account.TryRead().timezoneOffset);
        }

        [Handler]
        void OnHandle(RefreshGroup msg)
        {
            DrawGroup(msg.ShopType);
        }

        [Handler]
        bool OnHandle(Gacha10ShopItemQuery query)
        {
            ShopItemData single;
            if (!ShopItemDataRepository.Data.TryGetValue(query.ShopItemName, out single) || single.GetFirst() == null)
                return false;

            var product = single.GetFirst();
            query.ShopItemUIData = shopModule.GetShopItems(single.ShopName).FirstOrDefault(x =>
                x.ShopItemData.GetFirst() != null
                && x.ShopItemData.GetFirst().Type == product.Type
                && x.ShopItemData.GetFirst().Name == product.Name
                && x.ShopItemData.GetFirst().Count > 1);
            return query.ShopItemUIData != null;
        }

        /// <summary>
        /// Buys the item with the user's money (or takes its free purchase); the screen takes no
        /// touch until the server answers.
        /// </summary>
        [Handler]
        void OnHandle(ShopMessage.BuyShopItem msg)
        {
            var uiData = msg.ShopItemUIData;
            new ShopUI.EnableInputBlock().Dispatch();
            shopModule.Buy(uiData.ShopItemData.Name, uiData.TimeBonus, () =>
            {
                new ShopMessage.CompleteBuyShopItem { ShopItemData = uiData.ShopItemData }.Dispatch();
                if (msg.OnSuccessPresentation != null)
                    msg.OnSuccessPresentation();
            }, () =>
            {
                new ShopUI.DisableInputBlock().Dispatch();
                if (msg.OnFailPresentation != null)
                    msg.OnFailPresentation();
            });
        }

        /// <summary>
        /// The odds of the box's cards, in a dialogue.
        /// </summary>
        [Handler]
        void OnHandle(ShopMessage.ShowShopRandomBoxProbability msg)
        {
            new Modal.ModalModule.OpenDialogueMessage
            {
                Title = LocalizationDataRepository.TranslateText(msg.Data.DisplayNameKey),
                Description = LocalizationDataRepository.TranslateText(msg.RandomBoxData.ProbabilityTextKey),
            }.Dispatch();
        }

        [Handler]
        void OnHandle(ShopMessage.ResetShopItem msg)
        {
            Restock(msg.ShopName);
        }

        [Handler]
        void OnHandle(ShopMessage.SpecialCardDealReset msg)
        {
            Restock(msg.ShopName);
        }

        /// <summary>
        /// The user restocks the shop, for its price.
        /// </summary>
        void Restock(string shopName)
        {
            shopModule.Refresh(shopName, () => DrawGroup(shopName));
        }
    }
}
