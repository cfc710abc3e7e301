/*
 * Plays a SlotMachineDuel without a scene, through ExecuteAction and DuelProcessor alone. After
 * SlotMachineStartDuel the first test loops on the phase: machines stop for players who can
 * recruit, each side ends the action card phase, and any other phase is ended when its next phase
 * starts on its own. The second test reaches the slot main phase the same way and checks that only
 * the turn side can end it, which passes the turn.
 */
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.Duel
{
    public class SlotMachineDuelTests
    {
        /// <summary>
        /// Stops a player's machine the way the network path does: the action by name and JSON.
        /// </summary>
        private static void StopMachine(SlotMachineDuel duel, PlayerNo playerNo)
        {
            // The payload names the duel's current phase as "p", so each stop is built for the
            // phase the duel is in when it is called.
            var data = JsonConvert.SerializeObject(new { playerNo = playerNo.ToString(), p = duel.Phase.ToString(), index = 0, speed = 0 });
            Assert.NotEmpty(duel.ExecuteAction("StopSlotMachine", data));
        }

        [Fact]
        public void SlotMachineDuelPlaysFromStartToItsEnd()
        {
            var duel = DuelTestHelper.CreateSlotMachineDuel(DuelTestHelper.CreateParameter(DuelType.SlotPVE, "SampleDeck1", "SampleDeck2", 3));
            Assert.Empty(duel.GetPlayer(PlayerNo.Player1).GetHand().CardIdList);
            DuelProcessor.ExecuteAction(duel, new SlotMachineStartDuel(duel.MyPlayerNo));
            Assert.Equal(Phase.SlotSpinningPhase, duel.Phase);

            int steps = 0;
            // The cap of 5000 steps keeps a stalled duel from hanging the test; it then fails the
            // IsDuelEnd assertion.
            while (!duel.IsDuelEnd && steps++ < 5000)
            {
                switch (duel.Phase)
                {
                    case Phase.SlotSpinningPhase:
                        foreach (var playerNo in EvtaRel.Duel.Duel.GetPlayerNoList().Where(p => SlotMachineDuelCalculator.CheckRecruitAble(duel, p)))
                        {
                            // A stop can take the duel out of the spinning phase, and then the
                            // other player's stop is skipped.
                            if (duel.Phase == Phase.SlotSpinningPhase) StopMachine(duel, playerNo);
                        }
                        break;
                    case Phase.SlotActionCardPhase:
                        foreach (var playerNo in EvtaRel.Duel.Duel.GetPlayerNoList())
                        {
                            // One side's end can move the phase on, and then the loop leaves
                            // before the other side acts.
                            if (duel.Phase != Phase.SlotActionCardPhase) break;
                            Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, duel.CreateEndPhaseAction(playerNo, duel.Phase, false)));
                        }
                        break;
                    default:
                        // Every other phase must lead to one that starts on its own, so one
                        // end-phase action with no player moves it on.
                        Assert.True(duel.IsAutoStartPhase(duel.GetNextPhase(duel.Phase)));
                        Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, duel.CreateEndPhaseAction(false)));
                        break;
                }
            }

            Assert.True(duel.IsDuelEnd);
            Assert.True(duel.GetPlayer(duel.Winner.GetOppositePlayerNo()).HP <= 0);
        }

        [Fact]
        public void OnlyTheTurnPlayerEndsTheSlotMainPhase()
        {
            var duel = DuelTestHelper.CreateSlotMachineDuel(DuelTestHelper.CreateParameter(DuelType.SlotPVE, "SampleDeck1", "SampleDeck2", 3));
            DuelProcessor.ExecuteAction(duel, new SlotMachineStartDuel(duel.MyPlayerNo));
            foreach (var playerNo in EvtaRel.Duel.Duel.GetPlayerNoList().Where(p => SlotMachineDuelCalculator.CheckRecruitAble(duel, p)))
            {
                if (duel.Phase == Phase.SlotSpinningPhase) StopMachine(duel, playerNo);
            }
            foreach (var playerNo in EvtaRel.Duel.Duel.GetPlayerNoList())
            {
                DuelProcessor.ExecuteAction(duel, duel.CreateEndPhaseAction(playerNo, Phase.SlotActionCardPhase, false));
            }
            Assert.Equal(Phase.SlotMainPhase, duel.Phase);

            var turnSide = duel.TurnSide;
            // An end-phase action from the side whose turn it isn't returns nothing, and the phase
            // stays.
            Assert.Empty(DuelProcessor.ExecuteAction(duel, duel.CreateEndPhaseAction(turnSide.GetOppositePlayerNo(), duel.Phase, false)));
            Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, duel.CreateEndPhaseAction(false)));
            Assert.Equal(turnSide.GetOppositePlayerNo(), duel.TurnSide);
        }
    }
}
