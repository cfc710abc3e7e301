using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using ZenviRen.Data;
using EvtaRel.Duel.Execution;

namespace Program.Tests.Duel
{
    /// <summary>
    /// Builds duels the way DuelModule.CreateDuel does: a DuelParameter from the shipped decks and
    /// leaders, and the tables of ZenviRen.Data.DB.
    /// </summary>
    internal static class DuelTestHelper
    {
        public static DuelParameter CreateParameter(DuelType type, string deck1, string deck2, int seed, int hp = 30)
        {
            if (DB.CardDataRepository == null)
            {
                DB.PreAssetBundleInit();
            }

            var decks = new[] { (DeckInfo)DB.InitialDeckDataRepository.Get(deck1), (DeckInfo)DB.InitialDeckDataRepository.Get(deck2) };
            var leaders = new Leader[2];
            for (int i = 0; i < 2; i++)
            {
                var leaderData = DB.LeaderDataRepository.Find(decks[i].LeaderCard);
                leaders[i] = DB.LeaderDataRepository.CreateLogicLeader(decks[i].LeaderCard, leaderData.DefaultHp, leaderData.LeaderSkillUsable, null);
            }

            var aiModes = new[] { AIMode.Default, AIMode.Default };
            var aiScores = new[] { DB.AIDataRepository.GetAIScore(AIMode.Default), DB.AIDataRepository.GetAIScore(AIMode.Default) };
            var parameter = new DuelParameter(type, PlayerNo.Player1, leaders, new[] { hp, hp }, new[] { hp, hp }, decks, aiModes, aiScores, 0,
                new[] { 1, 1 }, 2, DB.TurnTime, type.IsDebugUsable());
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
            return new SlotMachineDuel(parameter, DB.CardDataRepository, DB.TriggerDataRepository, DB.SynergyDataRepository,
                new CardLevelEnhanceTable(DB.CardLevelEnhanceDataRepository.EnhanceTable),
                new TurnByCosmicFragmentTable(DB.CosmicFragmentDropRatioDataRepository.Table), null);
        }

        /// <summary>
        /// One step of the duel as the duel scene drives it: a phase that ends by itself is ended,
        /// a main phase is played by the AI over the player's legal actions.
        /// </summary>
        public static IDuelAction NextAction(EvtaRel.Duel.Duel duel)
        {
            var playerNo = duel.TurnSide;
            if (duel.IsAutoStartPhase(duel.GetNextPhase(duel.Phase)))
            {
                return duel.CreateEndPhaseAction(false);
            }

            var actions = LegalActions(duel, playerNo);
            return AICalculator.CalculateAction(duel, playerNo, duel.GetAIPlayer(playerNo), ref actions);
        }

        /// <summary>
        /// Every action the engine accepts from the player now: each hand card on each slot (an
        /// event card also without a target), each move, and ending the phase.
        /// </summary>
        public static List<IDuelAction> LegalActions(EvtaRel.Duel.Duel duel, PlayerNo playerNo)
        {
            var actions = new List<IDuelAction>();
            foreach (var card in duel.GetPlayer(playerNo).GetHand().GetCardList())
            {
                var cardType = duel.CardFactory.GetCardData(card).cardType;
                actions.Add(DuelProcessor.CreateUseCardAction(duel.DuelType, playerNo, card.CardId, null, cardType));
                foreach (var slotEnum in duel.Battlefield.GetSlotEnumList())
                {
                    actions.Add(DuelProcessor.CreateUseCardAction(duel.DuelType, playerNo, card.CardId, slotEnum, cardType));
                }
            }
            foreach (var slot in duel.Battlefield.GetCharacterSlots(playerNo))
            {
                foreach (var end in DuelProcessor.GetMovableSlotList(duel, playerNo, slot.SlotEnum))
                {
                    actions.Add(new DuelActionMoveCharacter(playerNo, slot.SlotEnum, end.SlotEnum));
                }
            }
            actions.Add(duel.CreateEndPhaseAction(playerNo, duel.Phase, false));
            return actions.Where(action => DuelProcessor.ValidateAction(duel, action)).ToList();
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
            Xunit.Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, action));
            return duel.Battlefield.GetSlot(slotEnum).GetCharacter();
        }
    }
}
