using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.Shop;

namespace Program.Tests.Shop
{
    /// <summary>
    /// From the main menu to the shop; a random box bought with gems through the shop's
    /// own popup, ShopModule and the server (the money and the cards follow); the gems and the
    /// free box's time as the server checks them; and a gem pack sold for real money, which the
    /// store takes no payment for unless a test makes it, and which the server gives only for the
    /// store's receipt, as a mail that waits in the mailbox.
    /// </summary>
    public class ShopTests : TestHost
    {
        public ShopTests()
        {
            // The bottom menu's shop button.
            var groups = new List<string>();
            GameSystem.Dispatcher.RegisterHandler<ShopUI.AddShopGroup>(m => groups.Add(m.ShopType));
            new MVStateModule.SwitchToShop().Dispatch();
            Wait(() => Entered.Contains(MVStateModule.State.Shop) && groups.Contains(ShopType.CardPack));
        }

        int Money(MoneyType type)
        {
            var row = ServerData.User.Money.ReadByKey(type);
            return row == null ? 0 : row.cash + row.free;
        }

        /// <summary>
        /// How many of each card the user has.
        /// </summary>
        Dictionary<string, int> Cards()
        {
            return ServerData.User.Card.ReadAll().ToDictionary(card => card.cardName.RawValue, card => 1 + card.extra);
        }

        ShopItemUIData Item(string name)
        {
            return new ShopItemUIData(ZenviRen.Data.DB.ShopItemDataRepository.Data[name], ServerData.User.ShopItem.ReadByKey(name));
        }

        static Button Child(string popupPath, string button)
        {
            return GameObject.Find(popupPath).transform.Find(button).GetComponent<Button>();
        }

        [Fact]
        public void ARandomBoxBoughtWithGemsGivesACardOfTheBox()
        {
            int gems = Money(MoneyType.Gem);
            var before = Cards();
            var shown = new List<string>();
            GameSystem.Dispatcher.RegisterHandler<ZenviRen.Presentation.ShowRandomBox>(m => shown.AddRange(m.CardNames), null, HandlerPriority.Early);

            // The box's shop item opens its popup; its buy button buys one box.
            new ShopMessage.ShowShopRandomBoxDetailPopup { Data = Item("G1_Single") }.Dispatch();
            Child("Root/PopupCanvas/RandomBoxDetailPopup", "Buy1Button").onClick.Invoke();
            Wait(() => Money(MoneyType.Gem) != gems);

            Assert.Equal(gems - 30, Money(MoneyType.Gem));
            Assert.Equal(gems - 30, (int)User.Document.Read("money", "Gem")["free"] + (int)User.Document.Read("money", "Gem")["cash"]);
            var after = Cards();
            var drawn = after.Keys.Where(x => after[x] != (before.ContainsKey(x) ? before[x] : 0)).ToList();
            Assert.Single(drawn);
            Assert.Equal(after.Values.Sum(), before.Values.Sum() + 1);
            Assert.Contains(drawn[0], JObject.Parse(ShopCalls.Json)["boxes"]["G1"]["cards"].ToObject<Dictionary<string, int>>().Keys);

            // The box opens on its own screen, with the card it gave.
            Wait(() => shown.Count > 0);
            Assert.Equal(drawn, shown);
        }

        [Fact]
        public void ABoxCostingMoreGemsThanTheUserHasIsNotSold()
        {
            int gems = Money(MoneyType.Gem);
            var cards = Cards();
            bool failed = false;

            new ShopMessage.BuyShopItem(Item("G1_Ten"), () => { }, () => failed = true).Dispatch();
            Wait(() => failed);

            Assert.True(gems < 300);
            Assert.Equal(gems, Money(MoneyType.Gem));
            Assert.Equal(cards, Cards());
        }

        [Fact]
        public void AFreeBoxIsGivenOnceUntilItsTimeComes()
        {
            int gems = Money(MoneyType.Gem);
            var cards = Cards().Values.Sum();
            var free = Item("G1_Free");
            Assert.True(free.TimeBonus);
            bool bought = false;

            new ShopMessage.BuyShopItem(free, () => bought = true).Dispatch();
            Wait(() => bought);

            Assert.Equal(gems, Money(MoneyType.Gem));
            Assert.Equal(cards + 1, Cards().Values.Sum());
            // The next one comes a day later; until then the item is not on sale and its shop
            // item counts the time down.
            Assert.False(Item("G1_Free").Available);
            Wait(() => Object.FindObjectsOfType(typeof(ShopItem_EventRandomBox)).Cast<Component>().Any(item =>
                item.transform.Find("Text_FreePurchaseCount").GetComponent<Text>().text.StartsWith("Free in 23:")));
            bool failed = false;
            new ShopMessage.BuyShopItem(free, () => { }, () => failed = true).Dispatch();
            Wait(() => failed);
            Assert.Equal(cards + 1, Cards().Values.Sum());
        }

        /// <summary>
        /// The gem pack's popup and its buy button: the store is asked after its payment notice.
        /// </summary>
        void BuyGemPack()
        {
            new ShopMessage.ShowShopMoneyDetailPopup { Data = Item("Gem100") }.Dispatch();
            Child("Root/PopupCanvas/ShopDetailCardPopup", "BuyButton").onClick.Invoke();
        }

        [Fact]
        public void AGemPackForRealMoneyIsRefusedUnpaid()
        {
            int gems = Money(MoneyType.Gem);
            var dialogues = new List<string>();
            GameSystem.Dispatcher.RegisterHandler<ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage>(m => dialogues.Add(m.Description));
            var blocked = new List<bool>();
            GameSystem.Dispatcher.RegisterHandler<ShopUI.EnableInputBlock>(m => blocked.Add(true));
            GameSystem.Dispatcher.RegisterHandler<ShopUI.DisableInputBlock>(m => blocked.Add(false));

            BuyGemPack();
            Wait(() => dialogues.Count > 0);

            Assert.Equal(new[] { ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Shop/Billing/NOT_PAID") }, dialogues);
            // The shop took no touch while the store was asked.
            Assert.Equal(new[] { true, false }, blocked);
            Assert.Equal(gems, Money(MoneyType.Gem));
            Assert.DoesNotContain(ServerData.User.Mail.ReadAll(), mail => mail.args != null && mail.args.Contains("Gem100"));
        }

        [Fact]
        public void AGemPackThatTheStoreTookPaymentForIsGivenOnce()
        {
            int gems = Money(MoneyType.Gem);
            var receipts = new List<string>();
            GameSystem.Dispatcher.RegisterHandler<ShopMessage.CompleteBuyShopItem>(m => receipts.Add(m.ProductId));
            var refreshed = new List<string>();
            GameSystem.Dispatcher.RegisterHandler<ShopSceneModule.RefreshGroup>(m => refreshed.Add(m.ShopType));
            NPA.NPBilling.Instance.AnswerPaid(true);
            try
            {
                BuyGemPack();
                Wait(() => Shown<MailBoxPopup>() != null);
            }
            finally
            {
                NPA.NPBilling.Instance.AnswerPaid(false);
            }
            Assert.Single(receipts);
            // The gem group is drawn anew.
            Wait(() => refreshed.Contains(ShopType.GemRecharge));

            // The mailbox that opened lists the gems, which the player takes there, once.
            Assert.Equal(gems, Money(MoneyType.Gem));
            var box = new MailBoxUIMessage.GetMailDataList();
            Assert.True(box.Query());
            var mail = Assert.Single(box.MailDataList, x => ServerData.User.Mail.ReadByKey(x.ID).template == "SHOP_ITEM_PURCHASED");
            Assert.Equal(("Gem", 100), (mail.FirstProductName, mail.FirstProductCount));
            var updates = new List<MailBoxUIMessage.UpdateMailDataList>();
            GameSystem.Dispatcher.RegisterHandler<MailBoxUIMessage.UpdateMailDataList>(m => updates.Add(m));
            new MailBoxUIMessage.RequestMailReward { MailUIData = mail }.Dispatch();
            Wait(() => updates.Count == 1);
            Assert.Equal(gems + 100, Money(MoneyType.Gem));
            Assert.DoesNotContain(updates[0].MailDataList, x => x.ID == mail.ID);
        }
    }
}
