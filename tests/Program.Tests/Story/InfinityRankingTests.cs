/*
 * Checks the server's infinity ranking through two kinds of call. The host's user starts and
 * finishes floor 600002 with a win in 7 turns through the client's RPC module. A second server
 * user, "Rival", wins 600003 in 9 turns through direct server calls built by Arg. The ranking
 * reads then check places, records, names and the leader card, and a second test reads the ranking
 * of a user with no win.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenviRen.Protocol;

namespace Program.Tests.Story
{
    /// <summary>
    /// The infinity ranking the server keeps from the infinity stages won: further first, then
    /// fewer turns. The server's users are shared by the tests, so these reach floors that no other
    /// test wins.
    /// </summary>
    public class InfinityRankingTests
    {
        /// <summary>
        /// Builds the argument object for a direct server call, used for both Start and Finish:
        /// deck 0, a win in the given turns, and three unset star flags.
        /// </summary>
        static JObject Arg(string stageId, int turn)
        {
            return new JObject
            {
                ["stageType"] = "infinity",
                ["stageId"] = stageId,
                ["deckIndex"] = 0,
                ["finishRecord"] = JObject.FromObject(new DuelFinishRecord { isWin = true, turn = turn }),
                ["star"] = new JArray(false, false, false),
            };
        }

        [Fact]
        public void WinsRankTheUsersByFloorThenTurns()
        {
            using (var host = new TestHost())
            {
                host.Call<Story_Start.Ret>((rpc, done, fail) => rpc.Story.StartAsync("infinity", "600002", 0, done, fail));
                host.Call<Story_Finish.Ret>((rpc, done, fail) => rpc.Story.FinishAsync("infinity", "600002", new DuelFinishRecord { isWin = true, turn = 7 }, new List<bool> { false, false, false }, done, fail));

                var rival = host.Server.CreateUser("Rival");
                // Same Start-then-Finish order as the host's user takes through the client.
                host.Server.Call(rival, "Story", "Start", Arg("600003", 9));
                host.Server.Call(rival, "Story", "Finish", Arg("600003", 9));

                var ranking = host.Call<Story_ReadInfinityRanking.Ret>((rpc, done, fail) => rpc.Story.ReadInfinityRankingAsync(done, fail));
                // Rank 2, not 1: Rival's floor 600003 is further than 600002, so its 9 turns still
                // rank above the host's 7.
                Assert.Equal(2, ranking.myInfo.rank);
                Assert.Equal(600002, ranking.myInfo.floor);
                Assert.Equal(7, ranking.myInfo.totalTurn);
                Assert.Equal(new[] { rival.Id, host.User.Id }, ranking.topRankers.Take(2).Select(x => x.userId));
                Assert.Equal("Rival", ranking.userCaches[rival.Id].userName);
                Assert.Equal((string)host.User.Document.Read("deck", "0")["leaderName"], ranking.myInfo.deck.LeaderCard);

                // The page asked with 2 begins at rank 2, which is the host's user.
                var page = host.Call<Story_ReadTopInfinityRanking.Ret>((rpc, done, fail) => rpc.Story.ReadTopInfinityRankingAsync(2, done, fail));
                Assert.Equal(2, page.result[0].rank);
                Assert.Equal(host.User.Id, page.result[0].userId);
            }
        }

        [Fact]
        public void AUserWithNoWinIsNotRanked()
        {
            using (var host = new TestHost())
            {
                // A new host's user has won nothing, so its own entry is null and the nearby list
                // is empty.
                var ranking = host.Call<Story_ReadInfinityRanking.Ret>((rpc, done, fail) => rpc.Story.ReadInfinityRankingAsync(done, fail));
                Assert.Null(ranking.myInfo);
                Assert.Empty(ranking.nearbyRankers);
            }
        }
    }
}
