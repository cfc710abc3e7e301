/*
 * Sets up a Duel variant in which each of the two players gets a CardWheel built from their deck.
 * Hands are emptied at creation, and the Battlefield is switched to the slot machine type. The
 * phase overrides replace the base cycle with a four-phase loop of slot phases and decide which of
 * those phases start on their own. There are three constructors: a fresh start from parameters and
 * tables, a JSON constructor that takes saved wheels, and a copy constructor used by Clone that
 * clones each wheel against a deck.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using EvtaRel.Data;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    public class SlotMachineDuel : Duel
    {
        public enum RuleType
        {
            RuleTypeA,
            RuleTypeB,
            RuleTypeC,
        }

        /// <summary>
        /// The array holds two wheels, with Player1's first. GetCardWheel reads it by casting
        /// PlayerNo to int, so those enum values have to match positions 0 and 1.
        /// </summary>
        public readonly CardWheel[] CardWheels;

        public SlotMachineDuel(DuelParameter duelParameter, ICardFactory cardFactory,
            TriggerTable triggerTable, SynergyTable synergyTable, CardLevelEnhanceTable cardEnhanceTable,
            TurnByCosmicFragmentTable turnByCosmicFragmentTable, BattleConfigData battleConfig)
            : base(duelParameter, cardFactory, triggerTable, synergyTable, cardEnhanceTable, turnByCosmicFragmentTable, battleConfig)
        {
            Player player1 = GetPlayer(PlayerNo.Player1);
            Player player2 = GetPlayer(PlayerNo.Player2);
            // The wheels are built after the base constructor has created the players, because
            // each wheel takes that player's deck.
            CardWheels = new CardWheel[2]  {   new CardWheel(this, player1.GetDeck()),
                                                new CardWheel(this, player2.GetDeck()) };

            // Both hands are cleared once the wheels exist, so a new duel of this kind starts with
            // empty hands.
            InitializeHand(PlayerNo.Player1);
            InitializeHand(PlayerNo.Player2);

            this.Battlefield.SetBattlefieldType(BattlefieldType.SlotMachine);
        }

        [JsonConstructor]
        public SlotMachineDuel(int turn, int campaignStartTurn, PlayerNo turnSide, Phase phase, bool isDuelEnd, PlayerNo winner, DuelType duelType,
            int stageID, Battlefield battlefield, PlayerNo myPlayerNo, Queue<UsedEventCardInfo> usedEventCardInfos,
            Queue<UsedTriggerEventCardInfo> usedTriggerEventCardInfos, UsedEventCardInfo lastUsedEventCardInfo, Player[] players,
            List<DuelFlag> flags, int conditionId, Wave wave, List<string> notToDrawCardsList, List<AIPlayer> aiPlayers, int campaignStep,
            Dictionary<string, string> dialogues, int[] initialPlayerResource, int initialFieldResource,
            DateTime duelTimerStartTime, TimeSpan duelTime, DateTime mainPhaseEndTime, int aiPanelty, bool isDebugUsable,
            int duelVersion, List<int> turnTimeTable, BattleConfigData battleConfig, CardWheel[] cardWheels,
            List<UsedEventCardInfo> usedEventCardList)
            : base(turn, campaignStartTurn, turnSide, phase, isDuelEnd, winner, duelType, stageID, battlefield, myPlayerNo, usedEventCardInfos,
                usedTriggerEventCardInfos, lastUsedEventCardInfo, players, flags, conditionId,
                wave, notToDrawCardsList, aiPlayers, campaignStep, dialogues, initialPlayerResource, initialFieldResource,
                duelTimerStartTime, duelTime, mainPhaseEndTime, aiPanelty, isDebugUsable, duelVersion, turnTimeTable, battleConfig)
        {
            // Only the first two saved wheels are copied into a new array; a saved array with
            // fewer than two entries throws IndexOutOfRangeException.
            CardWheels = new CardWheel[2]  {  cardWheels[0],
                                                cardWheels[1] };
        }

        // デッキを入力として必要とするため、SlotMachineDuelに対応した処理を書く
        public SlotMachineDuel(SlotMachineDuel inputDuel) : base(inputDuel)
        {
            Deck deck1 = inputDuel.GetPlayer(PlayerNo.Player1).GetDeck();
            Deck deck2 = inputDuel.GetPlayer(PlayerNo.Player2).GetDeck();
            // Each wheel is copied through CardWheel.Clone, with the matching player's deck passed
            // in.
            CardWheels = new CardWheel[2]  {   inputDuel.GetCardWheel(PlayerNo.Player1).Clone(deck1),
                                                    inputDuel.GetCardWheel(PlayerNo.Player2).Clone(deck2) };
        }

        private void InitializeHand(PlayerNo playerNo)
        {
            var player = GetPlayer(playerNo);
            var hand = player.GetHand();
            hand.Clear();
        }

        public CardWheel GetCardWheel(PlayerNo playerNo)
        {
            return CardWheels[(int)playerNo];
        }

        public override Phase GetNextPhase(Phase p)
        {
            // SlotBeginPhase leads to SlotSpinningPhase, then SlotActionCardPhase, then
            // SlotMainPhase, then SlotBeginPhase. Every other phase maps to SlotMainPhase.
            switch (p)
            {
                case Phase.SlotBeginPhase: return Phase.SlotSpinningPhase;
                case Phase.SlotSpinningPhase: return Phase.SlotActionCardPhase;
                case Phase.SlotActionCardPhase: return Phase.SlotMainPhase;
                case Phase.SlotMainPhase: return Phase.SlotBeginPhase;
                default: return Phase.SlotMainPhase;
            }
        }

        /// <summary>
        /// Walks the loop backwards. SlotBeginPhase, like any phase outside the loop, goes back to
        /// SlotMainPhase, which matches SlotMainPhase leading to SlotBeginPhase in GetNextPhase.
        /// </summary>
        public override Phase GetBeforePhase(Phase p)
        {
            switch (p)
            {
                case Phase.SlotSpinningPhase: return Phase.SlotBeginPhase;
                case Phase.SlotActionCardPhase: return Phase.SlotSpinningPhase;
                case Phase.SlotMainPhase: return Phase.SlotActionCardPhase;
                default: return Phase.SlotMainPhase;
            }
        }

        /// <summary>
        /// Of the four loop phases, only SlotActionCardPhase waits instead of starting on its own;
        /// any phase outside the loop also returns false.
        /// </summary>
        public override bool IsAutoStartPhase(Phase p)
        {
            switch (p)
            {
                case Phase.SlotBeginPhase:
                case Phase.SlotSpinningPhase:
                case Phase.SlotMainPhase:
                    return true;

                case Phase.SlotActionCardPhase:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Goes through the copy constructor, so the wheels are cloned along with the base duel
        /// state.
        /// </summary>
        public override object Clone()
        {
            SlotMachineDuel duel = new SlotMachineDuel(this);

            return duel;
        }
    }
}
