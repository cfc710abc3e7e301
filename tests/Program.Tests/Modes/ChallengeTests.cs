using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenviRen;

namespace Program.Tests.Modes
{
    /// <summary>
    /// The advanced arena's season, the player's record and the ranking come through
    /// ChallengeModule from the server; a player who hasn't played starts at the first tier,
    /// unranked, and one who has is ranked by score among everyone of the season.
    /// </summary>
    public class ChallengeTests
    {
        [Fact]
        public void TheRecordAndTheRankingOfTheSeason()
        {
            using (var host = new TestHost())
            {
                var arena = GameSystem.FindModule<ChallengeModule>();
                bool read = false;
                arena.ReadSeasonInfo((season, schedule) => read = true);
                host.Wait(() => read);
                Assert.True(arena.IsAvailableArena());

                read = false;
                arena.ReadRanking(null, (my, top, near, friends) =>
                {
                    Assert.Null(my);
                    Assert.Empty(top);
                    read = true;
                });
                host.Wait(() => read);
                Assert.Equal("AdvancedArena_Bronze", arena.ReadMyInfo().tier);
                Assert.Null(arena.MyRank);
                Assert.Equal(0, arena.GetWinCount());

                host.User.Document.Write("challengeRecord", arena.LastSeason.seasonKey, new JObject
                {
                    ["seasonKey"] = arena.LastSeason.seasonKey, ["tier"] = "AdvancedArena_Silver", ["tierScore"] = 120,
                    ["win"] = 3, ["lose"] = 1, ["concede"] = 0,
                });
                read = false;
                arena.ReadRanking(null, (my, top, near, friends) => read = true);
                host.Wait(() => read);
                Assert.Equal(1, arena.MyRank);
                Assert.Equal("AdvancedArena_Silver", arena.MyTier);
                Assert.Equal(120, arena.MyScore);
                Assert.Equal(new[] { host.ServerData.UserName }, arena.Top.Select(x => x.userName));
                Assert.Equal(3, arena.ReadMyInfo().win);
            }
        }
    }
}
