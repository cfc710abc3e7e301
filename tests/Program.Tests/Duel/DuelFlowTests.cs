using System;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using Melvezo;
using UnityEngine;
using Xunit;
using AIBrain = ZenviRen.DuelScene.AIBrain;

namespace Program.Tests.Duel
{
    public class DuelFlowTests : IDisposable
    {
        public DuelFlowTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            GameSystem.Initialize();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        [Fact]
        public void TwoAIPlayersPlayADuelToAWinner()
        {
            // The AI practice pairing with AutoPVE on: the player's side auto-duels.
            var parameter = DuelTestHelper.CreateParameter(DuelType.PVE, "SampleDeck1", "SampleDeck2", 7,
                aiModes: new[] { AIMode.AutoDuel, AIMode.AIPractice });
            var duel = DuelTestHelper.CreateDuel(parameter);
            DuelProcessor.ExecuteAction(duel, new DuelActionStartDuel(duel.MyPlayerNo));

            int steps = 0;
            var decisions = new int[2];
            // The loop stops after 2000 actions, so a duel that never ends fails the IsDuelEnd
            // assertion below instead of hanging.
            while (!duel.IsDuelEnd && steps++ < 2000)
            {
                IDuelAction action;
                // When the next phase starts by itself, the current phase is ended without asking
                // a brain.
                if (duel.IsAutoStartPhase(duel.GetNextPhase(duel.Phase)))
                {
                    action = duel.CreateEndPhaseAction(false);
                }
                else
                {
                    // The main phase: the side to play thinks with the tasks of its AI mode.
                    var brain = new AIBrain(duel, duel.TurnSide, duel.GetAIPlayer(duel.TurnSide));
                    action = DuelTestHelper.RunBrain(brain, brain.Think());
                    Assert.NotNull(action);
                    Assert.Equal(duel.TurnSide, action.playerNo);
                    // (int)TurnSide must be 0 or 1, or indexing this array of two throws.
                    decisions[(int)duel.TurnSide]++;
                }
                // A refused action yields no executions, so this fails on any action the duel
                // turns down.
                Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, action));
            }

            Assert.True(duel.IsDuelEnd);
            // Both sides must have made at least one decision, so neither side lost without
            // playing.
            Assert.True(decisions[0] > 0 && decisions[1] > 0);
            var winner = duel.GetPlayer(duel.Winner);
            var loser = duel.GetPlayer(duel.Winner.GetOppositePlayerNo());
            Assert.True(loser.HP <= 0 && winner.HP > 0);
            Assert.True(duel.CreateFinishRecord(duel.Winner).isWin);
        }
    }
}
