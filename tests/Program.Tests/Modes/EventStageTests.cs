using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenviRen;
using ZenviRen.Data;

namespace Program.Tests.Modes
{
    /// <summary>
    /// An event stage's duel starts and ends through the event mode module and the
    /// server. A stage gives a number of plays; a win counts one, gives the stage's rewards as a
    /// mail the result pops, and opens the next stage; once the plays are used, one more is bought
    /// with gold. Clearing stages counts toward the event's quests, whose rewards are claimed once
    /// their goals are reached, then the group's.
    /// </summary>
    public class EventStageTests
    {
        static string Play(TestHost host, int stageId, bool useTicket, bool win)
        {
            var module = GameSystem.FindModule<EventModeModule>();
            var error = host.Call((done, fail) => module.Start(stageId, 0, useTicket, done, () => fail("start")));
            if (error != null)
                return error;
            var record = DuelFinishRecord.CreateDummy(win);
            return host.Call((done, fail) => module.Finish(stageId, record, new List<bool> { win, false, false }, done, () => fail("finish")));
        }

        [Fact]
        public void AStagesPlaysAreCountedThenBoughtWithGold()
        {
            using (var host = new TestHost())
            {
                var mail = GameSystem.FindModule<MailModule>();
                DB.EventModeDataRepository.LoadProgress();
                Assert.Equal(StageState.ToClear, DB.EventModeDataRepository.GetStageData(400001).ClearData.State);
                Assert.Equal(StageState.NotCleared, DB.EventModeDataRepository.GetStageData(400002).ClearData.State);

                for (int i = 0; i < 3; ++i)
                {
                    Assert.Null(Play(host, 400001, false, true));
                    var rewards = mail.PopEventStageRewards(400001).Single();
                    Assert.Equal(new[] { "Gold", "Exp" }, rewards.Select(r => r.ProductName));
                }
                Assert.Equal(3, host.ServerData.User.EventStage.ReadByKey("400001").clearCount);

                DB.EventModeDataRepository.LoadProgress();
                var stage = DB.EventModeDataRepository.GetStageData(400001);
                Assert.Equal(StageState.Cleared, stage.ClearData.State);
                Assert.False(stage.IsAvailable(stage.ClearData.ClearCount));
                Assert.Equal(StageState.ToClear, DB.EventModeDataRepository.GetStageData(400002).ClearData.State);

                // No play left: refused, unless bought.
                Assert.Equal("start", Play(host, 400001, false, true));
                var gold = host.ServerData.User.Money.ReadByKey(MoneyType.Gold).free;
                Assert.Null(Play(host, 400001, true, false));
                Assert.Equal(gold - DB.CommonConstants["EventEntranceTicketPrice"], host.ServerData.User.Money.ReadByKey(MoneyType.Gold).free);
                // A lost play counts nothing and gives nothing.
                Assert.Equal(3, host.ServerData.User.EventStage.ReadByKey("400001").clearCount);
                Assert.Empty(mail.PopEventStageRewards(400001));

                // A stage with no entrance ticket can't be bought.
                Assert.Null(Play(host, 400101, false, true));
                Assert.Equal("start", Play(host, 400101, true, true));
            }
        }

        [Fact]
        public void AnEventsQuestsAreClaimedOnceTheirGoalsAreReached()
        {
            using (var host = new TestHost())
            {
                var rpc = host.Rpc;
                string Claim(string quest) => host.Call((done, fail) => rpc.Quest.CompleteQuestAsync(quest, r => done(), e => fail(e.msg)));
                string ClaimGroup(string group) => host.Call((done, fail) => rpc.Quest.CompleteQuestEventAsync(group, r => done(), e => fail(e.msg)));

                Assert.Equal("NOT_COMPLETED", Claim("SpringQuest1"));
                Assert.Null(Play(host, 400101, false, true));
                Assert.Equal(new[] { 1 }, host.ServerData.User.Quest.ReadByKey("SpringQuest1").progress);

                var gold = host.ServerData.User.Money.ReadByKey(MoneyType.Gold).free;
                Assert.Null(Claim("SpringQuest1"));
                Assert.Equal(gold + 100, host.ServerData.User.Money.ReadByKey(MoneyType.Gold).free);
                Assert.Equal("ALREADY_REWARDED", Claim("SpringQuest1"));

                // The group's reward waits for every quest's.
                Assert.Equal("NOT_COMPLETED", ClaimGroup("SpringQuest"));
                Assert.Null(Play(host, 400001, false, true));
                Assert.Null(Play(host, 400001, false, true));
                Assert.Null(Claim("SpringQuest2"));
                var gem = host.ServerData.User.Money.ReadByKey(MoneyType.Gem).free;
                Assert.Null(ClaimGroup("SpringQuest"));
                Assert.Equal(gem + 50, host.ServerData.User.Money.ReadByKey(MoneyType.Gem).free);
                Assert.Equal("ALREADY_REWARDED", ClaimGroup("SpringQuest"));
            }
        }
    }
}
