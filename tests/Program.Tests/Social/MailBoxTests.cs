using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine.InProcess;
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
    }
}
