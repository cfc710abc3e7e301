/*
 * Checks the server's trial and infinity resets through the test host's RPC calls. Each test sets
 * story progress for its mode, resets the mode and reads back the user's row. The trial reset
 * stamps the current trial date, deals five opponent decks of twelve cards each and leaves no
 * operation story row. The infinity reset starts a run that is playing and unfinished, dated
 * today, and leaves no infinity story row. A second infinity reset with useTicket set spends the
 * single entrance ticket written for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Timestamp = SilvervineServerEngine.Timestamp;
using Timezone = SilvervineServerEngine.Timezone;
using Xunit;
using ZenviRen.Protocol;

namespace Program.Tests.Modes
{
    /// <summary>
    /// The trial's period and an infinity run begin anew on the server. A new
    /// trial period deals the opponents and starts the ladder over; a new infinity run starts from
    /// the first floor, for an entrance ticket when asked.
    /// </summary>
    public class StageResetTests
    {
        [Fact]
        public void ANewTrialPeriodDealsTheOpponentsAndStartsTheLadderOver()
        {
            using (var host = new TestHost())
            {
                // No trial row exists before the first reset.
                Assert.Null(host.ServerData.User.Trial.TryRead());
                Assert.Null(host.Call((done, fail) => host.Rpc.Testing.SetStoryProgressAsync("operation", "300002", r => done(), e => fail(e.msg))));
                Assert.Null(host.Call((done, fail) => host.Rpc.Story.ResetTrialAsync(r => done(), e => fail(e.msg))));

                var trial = host.ServerData.User.Trial.TryRead();
                // The expected date is built from the current UTC time as a timestamp, cut at the
                // trial's day border, using the account's timezone offset.
                var today = EpochDate<EpochDateBorder.BorderTrial>.FromTimestamp(Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC),
                    host.ServerData.User.Account.TryRead().timezoneOffset);
                Assert.Equal(today, trial.resetDate);
                // opponentDecks is a JSON string that holds a list, and each opponent's deck is
                // itself a JSON string, so there are two levels of deserialization.
                var opponents = JsonConvert.DeserializeObject<List<TrialOpponent>>(trial.opponentDecks);
                Assert.Equal(5, opponents.Count);
                Assert.All(opponents, x => Assert.Equal(12, JsonConvert.DeserializeObject<DeckInfo>(x.deck).Cards.Count));
                // The operation progress set above no longer exists after the reset.
                Assert.Null(host.ServerData.User.Story.ReadByKey("operation"));
            }
        }

        [Fact]
        public void AnInfinityRunBeginsFreeOrForATicket()
        {
            using (var host = new TestHost())
            {
                string Reset(bool useTicket) => host.Call((done, fail) => host.Rpc.Story.ResetInfinityAsync(useTicket, r => done(), e => fail(e.msg)));

                Assert.Null(host.Call((done, fail) => host.Rpc.Testing.SetStoryProgressAsync("infinity", "600002", r => done(), e => fail(e.msg))));
                // With useTicket false, the first run starts without spending a ticket.
                Assert.Null(Reset(false));
                var run = host.ServerData.User.Infinity.TryRead();
                Assert.True(run.isPlaying);
                Assert.False(run.isFinished);
                Assert.Equal(EpochDate<EpochDateBorder.BorderInfinity>.FromTimestamp(Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC),
                    host.ServerData.User.Account.TryRead().timezoneOffset), run.date);
                Assert.Null(host.ServerData.User.Story.ReadByKey("infinity"));

                // One free ticket is written so that the ticketed reset can spend it; the count
                // must fall from 1 to 0.
                host.User.Document.Write("money", "InfinityEntranceTicket", new JObject { ["moneyType"] = "InfinityEntranceTicket", ["cash"] = 0, ["free"] = 1 });
                Assert.Null(Reset(true));
                Assert.Equal(0, host.ServerData.User.Money.ReadByKey(MoneyType.InfinityEntranceTicket).free);
            }
        }
    }
}
