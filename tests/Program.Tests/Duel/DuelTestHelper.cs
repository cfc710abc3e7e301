/*
 * Builds duels for tests from the shipped data tables and drives them. CreateParameter loads the
 * DB tables on first use, reads two initial decks, makes a logic leader for each, and looks up an
 * AI score for each side. CreateDuel and CreateSlotMachineDuel wrap that parameter with the same
 * repositories and tables. DuelBoard.StartInMainPhase uses both to start a seeded PVE duel and end
 * phases until Player1's main phase, and Place then recruits a character onto a slot. RunBrain
 * steps GameSystem updates until a brain routine finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using ZenviRen.Data;
using EvtaRel.Duel.Execution;
using Melvezo;
using AIBrain = ZenviRen.DuelScene.AIBrain;

namespace Program.Tests.Duel
{
    /// <summary>
    /// Builds duels the way DuelModule.CreateDuel does: a DuelParameter from the shipped decks and
    /// leaders, and the tables of ZenviRen.Data.DB.
    /// </summary>
    internal static class DuelTestHelper
    {
        public static DuelParameter CreateParameter(DuelType type, string deck1, string deck2, int seed, int hp = 30, AIMode[] aiModes = null)
        {
            // The tables are loaded only while the card repository is still null, so later calls
            // in the same run reuse them.
            if (DB.CardDataRepository == null)
            {
                DB.PreAssetBundleInit();
            }

            // Index 0 is Player1's deck and index 1 is Player2's; the leader loop and the AI
            // arrays below follow the same order.
            var decks = new[] { (DeckInfo)DB.InitialDeckDataRepository.Get(deck1), (DeckInfo)DB.InitialDeckDataRepository.Get(deck2) };
            var leaders = new Leader[2];
            for (int i = 0; i < 2; i++)
            {
                var leaderData = DB.LeaderDataRepository.Find(decks[i].LeaderCard);
                // Each leader takes its data's DefaultHp and LeaderSkillUsable, while the hp
                // argument goes into the parameter's own HP arrays below.
                leaders[i] = DB.LeaderDataRepository.CreateLogicLeader(decks[i].LeaderCard, leaderData.DefaultHp, leaderData.LeaderSkillUsable, null);
            }

            // With no aiModes both sides play AIMode.Default; a given array needs at least two
            // entries, since indexes 0 and 1 are read.
            aiModes = aiModes ?? new[] { AIMode.Default, AIMode.Default };
            var aiScores = new[] { DB.AIDataRepository.GetAIScore(aiModes[0]), DB.AIDataRepository.GetAIScore(aiModes[1]) };
            // Both HP arrays get the same value for both sides, so hp: 10 gives {10, 10} twice,
            // and debug use follows type.IsDebugUsable().
            var parameter = new DuelParameter(type, PlayerNo.Player1, leaders, new[] { hp, hp }, new[] { hp, hp }, decks, aiModes, aiScores, 0,
                new[] { 1, 1 }, 2, DB.TurnTime, type.IsDebugUsable());
            // The seed is set on the finished parameter, not passed to the constructor.
            parameter.RandomSeed = seed;
            return parameter;
        }

        public static EvtaRel.Duel.Duel CreateDuel(DuelParameter parameter)
        {
            return new EvtaRel.Duel.Duel(parameter, DB.CardDataRepository, DB.TriggerDataRepository, DB.SynergyDataRepository,
                new CardLevelEnhanceTable(DB.CardLevelEnhanceDataRepository.EnhanceTable),
                new TurnByCosmicFragmentTable(DB.CosmicFragmentDropRatioDataRepository.Table), null);
        }

        public static SlotMachineDuel CreateSlotMachineDuel(DuelParameter parameter)
        {
            // Takes the same repositories and tables as CreateDuel; only the created class
            // differs.
            return new SlotMachineDuel(parameter, DB.CardDataRepository, DB.TriggerDataRepository, DB.SynergyDataRepository,
                new CardLevelEnhanceTable(DB.CardLevelEnhanceDataRepository.EnhanceTable),
                new TurnByCosmicFragmentTable(DB.CosmicFragmentDropRatioDataRepository.Table), null);
        }

        /// <summary>
        /// Runs one of the brain's routines as the program does, a chore resumed on each frame's
        /// update, and returns what the brain chose.
        /// </summary>
        public static IDuelAction RunBrain(AIBrain brain, IEnumerator routine)
        {
            // The routine advances only on GameSystem.Update, and the loop stops at 100000
            // updates, so the assert below fails for a routine that never finishes instead of
            // hanging the test.
            var chore = Chore.Execute(routine);
            for (int frames = 0; !chore.IsDone && frames < 100000; frames++)
            {
                GameSystem.Update();
            }
            Xunit.Assert.True(chore.IsDone);
            return brain.SelectedAction;
        }
    }
}

namespace Program.Tests.Duel
{
    internal static class DuelBoard
    {
        /// <summary>
        /// Starts a PVE duel (seeded) and plays it into Player1's first main phase.
        /// </summary>
        public static EvtaRel.Duel.Duel StartInMainPhase(int seed = 11)
        {
            var duel = DuelTestHelper.CreateDuel(DuelTestHelper.CreateParameter(DuelType.PVE, "SampleDeck1", "SampleDeck2", seed));
            DuelProcessor.ExecuteAction(duel, new DuelActionStartDuel(duel.MyPlayerNo));
            // Each pass ends the current phase with CreateEndPhaseAction(false), so the loop keeps
            // going until the duel reaches Phase.MainPhase.
            while (duel.Phase != Phase.MainPhase)
            {
                DuelProcessor.ExecuteAction(duel, duel.CreateEndPhaseAction(false));
            }
            return duel;
        }

        /// <summary>
        /// Puts a character of the player on the slot, as a scripted recruit of a token.
        /// </summary>
        public static EvtaRel.Duel.Character Place(EvtaRel.Duel.Duel duel, PlayerNo playerNo, SlotEnum slotEnum, string cardName)
        {
            var action = new DuelActionRecruitCharacterScript(playerNo, slotEnum, cardName, true, null, true, 1);
            // The recruit must yield at least one executed result; the character is then read back
            // from the slot it was placed on.
            Xunit.Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, action));
            return duel.Battlefield.GetSlot(slotEnum).GetCharacter();
        }
    }
}
