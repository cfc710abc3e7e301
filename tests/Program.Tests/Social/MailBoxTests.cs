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
    /// Job 22 through the mail box's controller: the box lists the mails waiting, taking one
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
            new MailBoxUIMessage.RequestMailReward { MailUIData = query.MailDataList[0] }.Dispatch();
            Wait(() => updates.Count == 1);

            Assert.Equal(300, rewards.Single().RewardDataList.Single().Count);
            Assert.Equal(gold + 300, ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gold).free);
            Assert.Equal(new[] { "Gem" }, updates[0].MailDataList.Select(x => x.FirstProductName));
            Assert.Single(User.Document.ReadAll("mail"));
        }
    }
}
