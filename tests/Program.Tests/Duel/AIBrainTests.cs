/*
 * Drives the duel AI on boards built by hand and checks the single action it picks. Each test
 * starts a duel in the main phase through DuelBoard, places characters and sometimes draws a named
 * card with Draw. It then asks a new AIBrain for one decision, either for a chosen task list
 * through Think or for its mode's own tasks through Think(). The constructor and Dispose reset the
 * engine host and the game system around every test, so no module state carries over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using Melvezo;
using UnityEngine;
using Xunit;
using AIBrain = ZenviRen.DuelScene.AIBrain;
using AITask = ZenviRen.DuelScene.AITask;

namespace Program.Tests.Duel
{
    /// <summary>
    /// The brain's tasks on a board set up for each; Player1 thinks in its main phase.
    /// </summary>
    public class AIBrainTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each one and
        /// Dispose runs after it.
        /// </summary>
        public AIBrainTests()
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

        /// <summary>
        /// The brain is always Player1's, built with that player's AI player, and runs only the
        /// given tasks; the result is null when the tasks choose nothing.
        /// </summary>
        private static IDuelAction Think(EvtaRel.Duel.Duel duel, params AITask[] tasks)
        {
            var brain = new AIBrain(duel, PlayerNo.Player1, duel.GetAIPlayer(PlayerNo.Player1));
            return DuelTestHelper.RunBrain(brain, brain.ThinkDifferent(tasks.ToList()));
        }

        /// <summary>
        /// A result of any type other than a recruit fails the test here, before the slot is
        /// compared.
        /// </summary>
        private static SlotEnum RecruitSlot(IDuelAction action)
        {
            return Assert.IsType<DuelActionRecruitCharacter>(action).slotEnum;
        }

        /// <summary>
        /// Draws the named card of the player's deck into the hand; its id.
        /// </summary>
        private static int Draw(EvtaRel.Duel.Duel duel, PlayerNo playerNo, string cardName)
        {
            var player = duel.GetPlayer(playerNo);
            // The first library id whose card has that name; First throws when the deck has no
            // such card, so the test fails at once.
            int cardId = player.GetLibrary().CardIdList.First(id => duel.FindCardDesc(id).Name == cardName);
            DuelProcessor.ProcessDuelExecution(duel, new AddHandCard(playerNo, cardId));
            return cardId;
        }

        [Fact]
        public void BlocksTheSlotThatWouldCompleteAnEnemyBattleLine()
        {
            var duel = DuelBoard.StartInMainPhase();
            DuelBoard.Place(duel, PlayerNo.Player2, SlotEnum.Slot1, "GhostRiderJohnathonBlaze");
            DuelBoard.Place(duel, PlayerNo.Player2, SlotEnum.Slot2, "GhostRiderJohnathonBlaze");

            // The enemy holds Slot1 and Slot2, so Slot3 is the one slot that would complete its
            // line.
            Assert.Equal(SlotEnum.Slot3, RecruitSlot(Think(duel, AITask.BuildCardActions, AITask.DefendBattleLineAttack)));

            // The lethal-only defence lets a line of 6 through at 30 HP, and blocks it at 5.
            Assert.Null(Think(duel, AITask.BuildCardActions, AITask.DefendLethalBattleLineAttack));
            duel.GetPlayer(PlayerNo.Player1).SetHp(5);
            Assert.Equal(SlotEnum.Slot3, RecruitSlot(Think(duel, AITask.BuildCardActions, AITask.DefendLethalBattleLineAttack)));
        }

        [Fact]
        public void CompletesItsOwnBattleLineOrClearsTheEnemyInIt()
        {
            var duel = DuelBoard.StartInMainPhase();
            DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot1, "GhostRiderJohnathonBlaze");
            DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot2, "GhostRiderJohnathonBlaze");

            // With its own characters on Slot1 and Slot2, the brain recruits into Slot3 to finish
            // the line.
            Assert.Equal(SlotEnum.Slot3, RecruitSlot(Think(duel, AITask.BuildCardActions, AITask.BattleLineAttack)));

            // An enemy on Slot3 now stands in the line, and the earthquake in hand is the card the
            // brain spends on that slot.
            DuelBoard.Place(duel, PlayerNo.Player2, SlotEnum.Slot3, "WaspJanetVanDyne");
            int earthquake = Draw(duel, PlayerNo.Player1, "MassiveEarthquake");
            var use = Assert.IsType<DuelActionUseActionCard>(Think(duel, AITask.BuildCardActions, AITask.PrepareBattleLineAttack));
            Assert.Equal(earthquake, use.cardId);
            Assert.Equal(SlotEnum.Slot3, use.targetSlotEnum);
        }

        [Fact]
        public void TakesTheRichestResourceSlotUntilItsResourcesAreFull()
        {
            var duel = DuelBoard.StartInMainPhase();
            // The first slot with a resource gets a cosmic cube count of 3. The next assert needs
            // another slot holding 1, so picking the richest slot is a real choice.
            var rich = duel.Battlefield.GetSlotEnumList().First(s => duel.Battlefield.GetSlot(s).HasResource());
            DuelProcessor.ProcessDuelExecution(duel, new SetCosmicCubeConditionCount(rich, 3, false));
            Assert.Contains(duel.Battlefield.GetSlotEnumList(), s => s != rich && duel.Battlefield.GetSlot(s).GetResource() == 1);

            Assert.Equal(rich, RecruitSlot(Think(duel, AITask.BuildCardActions, AITask.TakeResourceIfNotFull)));

            // Once the player's resource count is set with 6 and 4, the same task picks nothing.
            DuelProcessor.ProcessDuelExecution(duel, new SetPlayerResourceCount(PlayerNo.Player1, 6, 4, -1, false));
            Assert.Null(Think(duel, AITask.BuildCardActions, AITask.TakeResourceIfNotFull));
        }

        [Fact]
        public void EachAIModeThinksWithItsTasksFromTheTable()
        {
            var duel = DuelBoard.StartInMainPhase();
            var aiPlayer = duel.GetAIPlayer(PlayerNo.Player1);
            var choices = new Dictionary<AIMode, IDuelAction>();
            foreach (var mode in new[] { AIMode.Disable, AIMode.TurnSkip, AIMode.Default })
            {
                // The mode is set before each new brain is built, so each brain runs with the mode
                // it was made for.
                aiPlayer.AIMode = mode;
                var brain = new AIBrain(duel, PlayerNo.Player1, aiPlayer);
                choices[mode] = DuelTestHelper.RunBrain(brain, brain.Think());
            }

            // Disable thinks of nothing and TurnSkip only ends the phase. Default must give an
            // action that passes validation and is not an end of phase.
            Assert.Null(choices[AIMode.Disable]);
            Assert.IsType<DuelActionEndMainPhase>(choices[AIMode.TurnSkip]);
            Assert.True(DuelProcessor.ValidateAction(duel, choices[AIMode.Default]));
            Assert.IsNotType<DuelActionEndMainPhase>(choices[AIMode.Default]);

            // Default first swaps the dearest card it cannot pay for.
            int thor = Draw(duel, PlayerNo.Player1, "ThorThorOdinson");
            var brainWithThor = new AIBrain(duel, PlayerNo.Player1, aiPlayer);
            var replace = Assert.IsType<ReplaceCard>(DuelTestHelper.RunBrain(brainWithThor, brainWithThor.Think()));
            Assert.Equal(new List<int> { thor }, replace.cardIdList);
        }
    }
}
