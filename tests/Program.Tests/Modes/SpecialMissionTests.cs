/*
 * Exercises the special missions against the test server. The first test checks the mission
 * tables' chapter layout and their difficulty and order lookups. It then sets server progress to
 * mission 200001 and reloads it to check each mission's clear state by difficulty. The second test
 * calls the instant-ticket RPC for 200001 and goes through its refusals, then through a successful
 * use that pops one reward wave per ticket. The tests treat a null result from host.Call as
 * success and otherwise compare the error string passed to fail.
 */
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
    /// The missions' chapters and progress come from the mission tables and the user's
    /// story rows; a mission won with its three stars is won again with instant-complete tickets,
    /// one each, its rewards coming as mails that the result pops.
    /// </summary>
    public class SpecialMissionTests
    {
        [Fact]
        public void MissionsProgressByDifficulty()
        {
            using (var host = new TestHost())
            {
                var missions = DB.SpecialMissionDataManager;
                // The table is indexed by key 1, not by position, so this is the chapter stored
                // under 1 in the normal difficulty.
                var chapter = missions.GetChapterDataTable(StageDifficulty.Normal)[1];
                Assert.Equal(new[] { 200001, 200002, 200003 }, chapter.Missions.Select(x => x.ID));
                Assert.Equal(StageDifficulty.Hard, missions.GetStageDifficultyByID(200011));
                // The order is the mission's place within its chapter: 200002 is second among
                // 200001, 200002 and 200003.
                Assert.Equal(2, missions.GetStageOrderByID(200002));

                Assert.Null(host.Call((done, fail) => host.Rpc.Testing.SetStoryProgressAsync("special", "200001", r => done(), e => fail(e.msg))));
                // Progress is reloaded after the server call so that the states checked below
                // reflect it.
                missions.LoadProgress();
                Assert.Equal(StageState.Cleared, missions.GetMissionDataByID(200001).ClearData.State);
                // Clearing 200001 makes the next mission the one to clear, while the one after it
                // stays locked.
                Assert.Equal(StageState.ToClear, missions.GetMissionDataByID(200002).ClearData.State);
                Assert.Equal(StageState.NotCleared, missions.GetMissionDataByID(200003).ClearData.State);
                // Each difficulty has its own progress.
                Assert.Equal(StageState.ToClear, missions.GetMissionDataByID(200011).ClearData.State);
            }
        }

        [Fact]
        public void AMissionWonWithEveryStarIsWonAgainWithTickets()
        {
            using (var host = new TestHost())
            {
                string Use(int count) => host.Call((done, fail) => host.Rpc.Story.UseInstantTicketAsync("special", "200001", count, r => done(), e => fail(e.msg)));
                // A missing ticket row counts as 0.
                int Tickets() => host.ServerData.User.Money.ReadByKey(MoneyType.InstantCompleteTicket)?.free ?? 0;

                // The refusals come in order: first "NOT_CLEARED", then, once all three stars are
                // written, "NOT_ENOUGH_MONEY" because the user has no tickets.
                Assert.Equal("NOT_CLEARED", Use(1));
                host.User.Document.Write("storyHistory", "200001", new JObject { ["star1"] = true, ["star2"] = true, ["star3"] = true });
                Assert.Equal("NOT_ENOUGH_MONEY", Use(1));

                host.User.Document.Write("money", "InstantCompleteTicket", new JObject { ["moneyType"] = "InstantCompleteTicket", ["cash"] = 0, ["free"] = 3 });
                // Using 2 of the 3 tickets leaves 1 and gives two reward waves, one for each
                // ticket.
                Assert.Null(Use(2));
                Assert.Equal(1, Tickets());
                var waves = GameSystem.FindModule<MailModule>().PopStageRewards(200001);
                Assert.Equal(new[] { "Gold,Exp", "Gold,Exp" }, waves.Select(w => string.Join(",", w.Select(r => r.ProductName))));
            }
        }
    }
}
