/*
 * Tests the mail module against the in-process server. MailCalls.Send puts mails on the server,
 * and Sync must complete before the module's rows are read. Mails are then delivered through the
 * module or straight through the RPC calls. Results are checked in the user's money as the
 * client's ServerData holds it and in the server's mail documents. Mails sent with the last
 * argument true are not left in the box after a sync, and the Pop methods take them out.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using Newtonsoft.Json.Linq;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using Xunit;
using ZenviRen;
using ZenviRen.Protocol;
using ZenviRen.UI;

namespace Program.Tests.Social
{
    /// <summary>
    /// The program started and at the main menu, the server mails the user; the mail
    /// module syncs the box, and delivering the mail puts its reward into the user's data. The
    /// rewards the server gives at once come as delivered mails that the screens pop.
    /// </summary>
    public class MailTests : TestHost
    {
        /// <summary>
        /// Found once in the constructor and shared by every test in the class.
        /// </summary>
        readonly MailModule mail;

        public MailTests()
        {
            mail = GameSystem.FindModule<MailModule>();
        }

        /// <summary>
        /// Each argument is one product triple. For example, Products(new object[] { "Money",
        /// "Gold", 500 }) gives [["Money","Gold",500]].
        /// </summary>
        static JArray Products(params object[][] products)
        {
            return new JArray(products.Select(product => new JArray(product)));
        }

        int Gold()
        {
            // Reads the free gold from the client's copy of the user data, so it changes only once
            // the client has received a delivery's answer.
            return ServerData.User.Money.ReadByKey(MoneyType.Gold).free;
        }

        [Fact]
        public void AMailsRewardIsDeliveredIntoTheUsersData()
        {
            MailCalls.Send(User, MailTemplate.COUPON_REWARD, new string[0], Products(new object[] { "Money", "Gold", 500 }), false);
            bool synced = false;
            mail.Sync(() => synced = true);
            Wait(() => synced);

            var row = mail.GetMails().Single();
            // Built from the row and its parcel input, as the box's rows are.
            var data = new MailUIData(row, row.parcelInput.Data);
            Assert.True(data.IsInMailBox);
            Assert.False(data.IsRandomBox);
            Assert.Equal(new[] { "Money", "Gold" }, new[] { data.FirstProductType, data.FirstProductName });
            Assert.Equal(500, data.FirstProductCount);

            int gold = Gold();
            bool delivered = false;
            mail.Deliver(data, () => delivered = true);
            Wait(() => delivered);

            Assert.Equal(gold + 500, Gold());
            // The row is read again by ID after delivery. Its parcel output holds what was
            // actually given.
            row = mail.GetMail(data.ID);
            Assert.False(new MailUIData(row, row.parcelInput.Data).IsInMailBox);
            var reward = MailParser.Parse(row.parcelOutput.Data).Single();
            Assert.Equal(new object[] { "Money", "Gold", 500 }, new object[] { reward.ProductType, reward.ProductName, reward.Count });
        }

        [Fact]
        public void AMailIsDeliveredOnceAndNotOnceExpired()
        {
            MailCalls.Send(User, MailTemplate.COUPON_REWARD, new string[0], Products(new object[] { "Money", "Gold", 10 }), false);
            // Its expireTime is set to 0 in the server document before the sync, so the client
            // sees it as expired and outside the box.
            var expired = MailCalls.Send(User, MailTemplate.COUPON_REWARD, new string[0], Products(new object[] { "Money", "Gold", 10 }), false);
            var expiredRow = User.Document.Read("mail", expired.ToString());
            expiredRow["expireTime"] = 0;
            User.Document.Write("mail", expired.ToString(), expiredRow);
            bool synced = false;
            mail.Sync(() => synced = true);
            Wait(() => synced);

            var rows = mail.GetMails().ToList();
            // The expected order assumes GetMails keeps the send order.
            Assert.Equal(new[] { true, false }, rows.Select(x => new MailUIData(x, x.parcelInput.Data).IsInMailBox));
            var errors = new List<string>();
            var rpc = GameSystem.FindModule<RPCModule>();
            int gold = Gold();
            // Both callbacks append to the same list, so the entries record the answers in the
            // order they arrive.
            rpc.Mail.DeliverParcelManyAsync(rows.Select(x => x.RowId).ToList(), r => errors.Add("delivered"), e => errors.Add(e.msg));
            Wait(() => errors.Count == 1);
            // None was given: one of them had expired.
            Assert.Equal(new[] { "EXPIRED" }, errors);
            Assert.Equal(gold, Gold());

            // Two deliveries of the same live mail: the first gives 10 gold and the second is
            // refused, so gold rises only once.
            rpc.Mail.DeliverParcelAsync(rows[0].RowId, r => errors.Add("delivered"), e => errors.Add(e.msg));
            rpc.Mail.DeliverParcelAsync(rows[0].RowId, r => errors.Add("delivered"), e => errors.Add(e.msg));
            Wait(() => errors.Count == 3);
            Assert.Equal(new[] { "EXPIRED", "delivered", "ALREADY_DELIVERED" }, errors);
            Assert.Equal(gold + 10, Gold());
        }

        [Fact]
        public void RewardsGivenAtOnceArePoppedByTheScreenThatShowsThem()
        {
            // Three stage-win mails for stage 3 (two for "story", one for "event") and one
            // cumulative mail, all sent with the last argument true.
            MailCalls.Send(User, MailTemplate.STAGE_WIN_REWARD, new[] { "story", "3" }, Products(new object[] { "Money", "Gold", 100 }), true);
            MailCalls.Send(User, MailTemplate.STAGE_WIN_REWARD, new[] { "story", "3" }, Products(new object[] { "Exp", "Exp", 20 }, new object[] { "Money", "Gold", 5 }), true);
            MailCalls.Send(User, MailTemplate.STAGE_WIN_REWARD, new[] { "event", "3" }, Products(new object[] { "Money", "Gem", 1 }), true);
            MailCalls.Send(User, MailTemplate.CUMULATIVE_REWARD, new string[0], Products(new object[] { "Money", "Gold", 7 }), true);
            bool synced = false;
            mail.Sync(() => synced = true);
            Wait(() => synced);

            // Given already: nothing waits in the box.
            Assert.DoesNotContain(mail.GetMails(), x => new MailUIData(x, x.parcelInput.Data).IsInMailBox);

            // The stage's two waves, the event stage's apart; peeking leaves them.
            var waves = mail.PeekStageRewards(3);
            // One wave per mail, in send order: the first mail has one product and the second has
            // two.
            Assert.Equal(new[] { 1, 2 }, waves.Select(w => w.Count()));
            Assert.Equal(2, mail.PeekStageRewards(3).Count);
            var popped = mail.PopStageRewards(3);
            Assert.Equal(new[] { "Gold", "Exp,Gold" }, popped.Select(w => string.Join(",", w.Select(r => r.ProductName))));
            // Popping removes the waves, so a second pop for the same stage is empty.
            Assert.Empty(mail.PopStageRewards(3));
            Assert.Equal("Gem", mail.PopEventStageRewards(3).Single().Single().ProductName);

            // Taken by template rather than by stage; the second call finds nothing left.
            var cumulative = mail.PopRewards(MailTemplate.CUMULATIVE_REWARD);
            Assert.Equal(7, cumulative.Single().Count);
            Assert.Empty(mail.PopRewards(MailTemplate.CUMULATIVE_REWARD));

            // The popped mails leave the server too.
            Wait(() => User.Document.ReadAll("mail").Count == 0);
        }
    }
}
