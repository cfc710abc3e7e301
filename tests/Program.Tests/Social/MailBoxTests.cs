using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melvezo;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.Modal;

namespace Program.Tests.Social
{
    /// <summary>
    /// Through the mail box's controller: the box lists the mails waiting, taking one
    /// opens the reward popup with what it gave and leaves the rest in the box.
    /// </summary>
    public class MailBoxTests : TestHost
    {
        [Fact]
        public void TakingAMailShowsItsRewardsAndLeavesTheOthers()
        {
            MailCalls.Send(User, MailTemplate.COUPON_REWARD, new string[0], new JArray { new JArray("Money", "Gold", 300) }, false);
            MailCalls.Send(User, MailTemplate.COUPON_REWARD, new string[0], new JArray { new JArray("Money", "Gem", 5) }, false);
            bool synced = false;
            GameSystem.FindModule<MailModule>().Sync(() => synced = true);
            Wait(() => synced);

            var query = new MailBoxUIMessage.GetMailDataList();
            Assert.True(query.Query());
            Assert.Equal(new[] { "Gold", "Gem" }, query.MailDataList.Select(x => x.FirstProductName));

            var rewards = new List<ModalModule.OpenMailRewardCall>();
            var updates = new List<MailBoxUIMessage.UpdateMailDataList>();
            GameSystem.Dispatcher.RegisterHandler<ModalModule.OpenMailRewardCall>(m => rewards.Add(m));
            GameSystem.Dispatcher.RegisterHandler<MailBoxUIMessage.UpdateMailDataList>(m => updates.Add(m));
            int gold = ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gold).free;
            // A row of the box holds its mail's data (the query's list is the box's own, which
            // later changes refill).
            var taken = query.MailDataList[0];
            new MailBoxUIMessage.RequestMailReward { MailUIData = taken }.Dispatch();
            Wait(() => updates.Count == 1);

            Assert.Equal(300, rewards.Single().RewardDataList.Single().Count);
            Assert.Equal(gold + 300, ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gold).free);
            Assert.Equal(new[] { "Gem" }, updates[0].MailDataList.Select(x => x.FirstProductName));
            Assert.Single(User.Document.ReadAll("mail"));

            // The taken mail's row taken again: the server refuses it, and nothing of the other
            // mail is given or shown.
            int gem = ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gem).free;
            new MailBoxUIMessage.RequestMailReward { MailUIData = taken }.Dispatch();
            // The server answers in turn: once this second ask is refused, so was the row's.
            string error = null;
            Rpc.Mail.DeliverParcelAsync(taken.ID, r => error = "delivered", e => error = e.msg);
            Wait(() => error != null);
            Assert.Equal("NO_MAIL", error);
            Assert.Single(rewards);
            Assert.Equal(gem, ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gem).free);
            Assert.Single(User.Document.ReadAll("mail"));
        }
    

        [Fact]
        public void ARowThatShowedAMailWithNoRewardShowsTheNextMailsReward()
        {
            // The box's list as its prefab holds it: a slot per mail under the content, each
            // holding a mail row.
            var scroll = Resources.Load<MailBoxPopup>("Prefabs/UI/Modal/MailBoxPopup").transform.Find("ScrollRect").GetComponent<MVScrollRect>();
            LayOutScrollList<VerticalLayoutGroup>(scroll);
            var slot = new GameObject("slotSample", typeof(RectTransform));
            slot.transform.SetParent(scroll.transform);
            typeof(MVScrollRect).GetField("slotSample", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scroll, slot);
            scroll.transform.Find("itemSample").GetComponent<MailBoxScrollItem>();

            MailCalls.Send(User, MailTemplate.COUPON_REWARD, new string[0], new JArray(), false);
            MailCalls.Send(User, MailTemplate.COUPON_REWARD, new string[0], new JArray { new JArray("Money", "Gold", 300) }, false);
            new ZenviRen.UI.Modal.ModalModule.OpenMailBoxPopup().Dispatch();
            Wait(() => Shown<MailBoxPopup>() != null);
            var rows = Shown<MailBoxPopup>().transform.Find("ScrollRect").GetComponent<MVScrollRect>();
            Wait(() => rows.GetItemList().Count == 2);

            // The mail with no reward is taken; its row is reused for the mail left, which shows
            // its reward.
            var row = rows.GetItemList()[0];
            Assert.False(row.transform.Find("RewardIcon").gameObject.activeSelf);
            Click(row, "RewardButton");
            Wait(() => rows.GetItemList().Count == 1);
            Assert.Same(row, rows.GetItemList().Single());
            Assert.True(row.transform.Find("RewardIcon").gameObject.activeSelf);
            Assert.True(row.transform.Find("ValueText").gameObject.activeSelf);
            Assert.Equal("300", row.transform.Find("ValueText").GetComponent<Text>().text);
        }
    }
}
