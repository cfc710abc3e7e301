/*
 * Executions for the slot-machine form of a duel. SetCardWheel and RemoveCharacterFromCardWheel
 * act only when the duel handed to Execute is a SlotMachineDuel, and they leave any other duel as
 * it was. SlotMachineCombat passes each per-slot combat result to CombatRule.Apply.
 * SlotMachineSelectedCardInfo, SelectCardFromSlotMachine and SlotMatch only carry values.
 */
using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// What the slot machine gave one player: the card and, for a character, the slot it takes.
    /// </summary>
    public class SlotMachineSelectedCardInfo
    {
        public int CardId;
        public string CardName;
        public SlotEnum? SlotEnum;
    }

    /// <summary>
    /// Fills a player's card wheel with the given cards.
    /// </summary>
    public class SetCardWheel : ExecutionBase
    {
        public readonly PlayerNo Player;
        public readonly List<int> CardIdList;

        public SetCardWheel(PlayerNo player, List<int> cardIdList)
        {
            Player = player;
            CardIdList = cardIdList;
        }

        public override void Execute(Duel duel)
        {
            // The as cast gives null for any other kind of duel, which makes the execution a no
            // change instead of an InvalidCastException.
            var slotMachineDuel = duel as SlotMachineDuel;
            if (slotMachineDuel != null)
            {
                var cards = new List<CardDesc>();
                foreach (var cardId in CardIdList)
                {
                    var card = duel.FindCardDesc(cardId);
                    // Ids without a card are dropped and order is kept: ids 3, 99, 5 with no card
                    // 99 fill the wheel with cards 3 and 5. An empty or all-unknown list still
                    // calls SetCards, with an empty list.
                    if (card != null) cards.Add(card);
                }
                slotMachineDuel.GetCardWheel(Player).SetCards(cards);
            }
        }
    }

    public class RemoveCharacterFromCardWheel : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int CardId;
        public readonly string CardName;

        public RemoveCharacterFromCardWheel(PlayerNo playerNo, int cardId, string cardName)
        {
            PlayerNo = playerNo;
            CardId = cardId;
            CardName = cardName;
        }

        public override void Execute(Duel duel)
        {
            // Same type test as SetCardWheel; removal goes by card id only.
            var slotMachineDuel = duel as SlotMachineDuel;
            if (slotMachineDuel != null)
            {
                slotMachineDuel.GetCardWheel(PlayerNo).RemoveCard(CardId);
            }
        }
    }

    public class SelectCardFromSlotMachine : ExecutionBase
    {
        public readonly List<SlotMachineSelectedCardInfo> Player1SelectedCardInfos;
        public readonly List<SlotMachineSelectedCardInfo> Player2SelectedCardInfos;

        public SelectCardFromSlotMachine(List<SlotMachineSelectedCardInfo> player1SelectedCardInfos,
            List<SlotMachineSelectedCardInfo> player2SelectedCardInfos)
        {
            Player1SelectedCardInfos = player1SelectedCardInfos;
            Player2SelectedCardInfos = player2SelectedCardInfos;
        }
    }

    /// <summary>
    /// The turn player's characters strike across their lanes; each result holds the HP it leaves.
    /// </summary>
    public class SlotMachineCombat : ExecutionBase
    {
        public readonly List<CombatPerSlotResult> CombatResultList;

        public SlotMachineCombat(List<CombatPerSlotResult> combatResultList)
        {
            CombatResultList = combatResultList;
        }

        public override void Execute(Duel duel)
        {
            // Results are applied one at a time in list order, so a later result meets the state
            // the earlier ones left; an empty list changes nothing.
            foreach (var result in CombatResultList)
            {
                CombatRule.Apply(duel, result);
            }
        }
    }

    /// <summary>
    /// Slots whose characters line up for each player (Matched) and slots left open to a strike
    /// (Danger).
    /// </summary>
    public class SlotMatch : ExecutionBase
    {
        public readonly HashSet<SlotEnum> P1Matched;
        public readonly HashSet<SlotEnum> P2Matched;
        public readonly HashSet<SlotEnum> P1Danger;
        public readonly HashSet<SlotEnum> P2Danger;

        public SlotMatch(HashSet<SlotEnum> p1Matched, HashSet<SlotEnum> p2Matched, HashSet<SlotEnum> p1Danger, HashSet<SlotEnum> p2Danger)
        {
            P1Matched = p1Matched;
            P2Matched = p2Matched;
            P1Danger = p1Danger;
            P2Danger = p2Danger;
        }
    }
}
