using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using Xunit;

namespace Program.Tests.Duel
{
    public class DuelFlowTests
    {
        [Fact]
        public void TwoAIPlayersPlayADuelToAWinner()
        {
            var duel = DuelTestHelper.CreateDuel(DuelTestHelper.CreateParameter(DuelType.PVE, "SampleDeck1", "SampleDeck2", 7));
            DuelProcessor.ExecuteAction(duel, new DuelActionStartDuel(duel.MyPlayerNo));

            int steps = 0;
            while (!duel.IsDuelEnd && steps < 2000)
            {
                var action = DuelTestHelper.NextAction(duel);
                Assert.NotNull(action);
                Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, action));
                steps++;
            }

            Assert.True(duel.IsDuelEnd);
            var winner = duel.GetPlayer(duel.Winner);
            var loser = duel.GetPlayer(duel.Winner.GetOppositePlayerNo());
            Assert.True(loser.HP <= 0 && winner.HP > 0);
            Assert.True(duel.CreateFinishRecord(duel.Winner).isWin);
        }
    }
}
