/*
 * Defines the actions that drive a duel through a turn, the main-phase actions of recruit, move
 * and card replace, and conceding, wave progress and turn-timer upkeep. Each phase-ending action
 * checks a live duel, the phase it closes and the acting player's turn. It adds that phase's work
 * and then a SetPhase, which is why the phase's effects come first. Apart from EndTurnEndPhase,
 * which starts the other side at TurnBeginPhase, the following phase comes from duel.GetNextPhase.
 * Several build their list through ExecutionBuilder and hand it to DuelCalculator or
 * TriggerProcessor helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    /// <summary>
    /// Base of the actions that close a phase of the turn player's turn.
    /// </summary>
    public abstract class DuelActionEndPhaseBase : DuelActionBase
    {
        protected DuelActionEndPhaseBase(PlayerNo playerNo) : base(playerNo)
        {
        }

        /// <summary>
        /// The phase this action closes; Validate compares it with duel.Phase.
        /// </summary>
        protected abstract Phase EndingPhase { get; }

        public override bool Validate(Duel duel)
        {
            // All three checks must hold: the duel is still on, it is in this phase, and it is the
            // acting player's turn.
            return !duel.IsDuelEnd && duel.Phase == EndingPhase && duel.TurnSide == playerNo;
        }
    }

    /// <summary>
    /// Turn begin: the turn player gains resource, durations run down, cosmic cubes fall.
    /// </summary>
    public class DuelActionEndTurnBeginPhase : DuelActionEndPhaseBase
    {
        public DuelActionEndTurnBeginPhase(PlayerNo playerNo) : base(playerNo)
        {
        }

        protected override Phase EndingPhase
        {
            get { return Phase.TurnBeginPhase; }
        }

        public override List<IExecution> Process(Duel duel)
        {
            var builder = new ExecutionBuilder(duel);
            // The helper adds the turn-begin work to the builder before the SetPhase below, so
            // that work is applied first.
            DuelCalculator.AddTurnBeginExecutions(builder, playerNo);
            builder.Add(new SetPhase(playerNo, duel.GetNextPhase(Phase.TurnBeginPhase), 0));
            return builder.Executions;
        }
    }

    /// <summary>
    /// The turn player's turn-start effects fire.
    /// </summary>
    public class DuelActionEndEveryTurnTriggerPhase : DuelActionEndPhaseBase
    {
        public DuelActionEndEveryTurnTriggerPhase(PlayerNo playerNo) : base(playerNo)
        {
        }

        protected override Phase EndingPhase
        {
            get { return Phase.EveryTurnTriggerPhase; }
        }

        public override List<IExecution> Process(Duel duel)
        {
            var builder = new ExecutionBuilder(duel);
            // Goes through the turn player's character slots and fires OnTurnStart for each
            // character that is still found by card id.
            foreach (var slot in builder.Duel.Battlefield.GetCharacterSlots(playerNo))
            {
                var character = builder.Duel.Battlefield.FindCharacter(slot.GetCharacter().CardId);
                if (character != null)
                {
                    builder.AddRange(TriggerProcessor.ProcessCharacterTrigger(builder.Duel, character, TriggerType.OnTurnStart, null));
                }
            }
            builder.Add(new SetPhase(playerNo, duel.GetNextPhase(Phase.EveryTurnTriggerPhase), 0));
            return builder.Executions;
        }
    }

    /// <summary>
    /// The turn player ends the main phase without recruiting or moving; by timeout when the turn
    /// timer ran out.
    /// </summary>
    public class DuelActionEndMainPhase : DuelActionEndPhaseBase
    {
        [JsonProperty]
        public readonly bool byTimeout;

        public DuelActionEndMainPhase(PlayerNo playerNo, bool byTimeout) : base(playerNo)
        {
            this.byTimeout = byTimeout;
        }

        protected override Phase EndingPhase
        {
            get { return Phase.MainPhase; }
        }

        public override bool Validate(Duel duel)
        {
            // DisableEndPhase stops a voluntary end, but a timeout still ends the phase, so a turn
            // cannot stall.
            return base.Validate(duel) && (byTimeout || !duel.HasFlag(DuelFlag.DisableEndPhase));
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            if (byTimeout)
            {
                // A timeout raises the player's timeout count and sets the TurnTimeout flag to 1.
                executions.Add(new IncreaseTimeoutCount(playerNo));
                executions.Add(new SetPlayerFlag(playerNo, PlayerFlag.TurnTimeout, 1));
            }
            executions.Add(new SetPhase(playerNo, duel.GetNextPhase(Phase.MainPhase), 0));
            return executions;
        }
    }

    /// <summary>
    /// Ends the main phase at once to let the battle lines strike.
    /// </summary>
    public class AllOutAttackAction : DuelActionEndMainPhase
    {
        /// <summary>
        /// byTimeout is always false, so DisableEndPhase blocks this action as well.
        /// </summary>
        public AllOutAttackAction(PlayerNo playerNo) : base(playerNo, false)
        {
        }

        public override bool Validate(Duel duel)
        {
            // The action needs at least one battle line, so it never ends the phase with nothing
            // to attack.
            return base.Validate(duel) && DuelCalculator.GetBattleLines(duel, playerNo).Count > 0;
        }
    }

    /// <summary>
    /// The turn player's battle lines strike the enemy leader.
    /// </summary>
    public class DuelActionEndBattleLineAttackPhase : DuelActionEndPhaseBase
    {
        public DuelActionEndBattleLineAttackPhase(PlayerNo playerNo) : base(playerNo)
        {
        }

        protected override Phase EndingPhase
        {
            get { return Phase.BattleLineAttackPhase; }
        }

        public override bool Validate(Duel duel)
        {
            // Also accepted in LeaderAutoAttackPhase, so one action closes either phase.
            return base.Validate(duel)
                || (!duel.IsDuelEnd && duel.Phase == Phase.LeaderAutoAttackPhase && duel.TurnSide == playerNo);
        }

        public override List<IExecution> Process(Duel duel)
        {
            var builder = new ExecutionBuilder(duel);
            DuelCalculator.AddBattleLineAttackExecutions(builder, playerNo);
            // The next phase is taken from the current duel.Phase, which may be either accepted
            // phase, not from a fixed value.
            builder.Add(new SetPhase(playerNo, duel.GetNextPhase(duel.Phase), 0));
            return builder.Executions;
        }
    }

    /// <summary>
    /// The turn player's hand is filled up from the library.
    /// </summary>
    public class DuelActionEndDrawPhase : DuelActionEndPhaseBase
    {
        public DuelActionEndDrawPhase(PlayerNo playerNo) : base(playerNo)
        {
        }

        protected override Phase EndingPhase
        {
            get { return Phase.DrawPhase; }
        }

        public override List<IExecution> Process(Duel duel)
        {
            var builder = new ExecutionBuilder(duel);
            var player = duel.GetPlayer(playerNo);
            // Either the duel flag or the player flag turns automatic drawing off; the phase still
            // ends.
            if (!duel.HasFlag(DuelFlag.DisableAutoDraw) && !player.HasFlag(PlayerFlag.DisableAutoDraw))
            {
                // The draw fills the hand up to MaxHandAfterDraw. For example, 5 minus 3 held
                // gives 2 cards. The count is 0 or below when the hand already holds that many
                // cards.
                int count = player.MaxHandAfterDraw - player.GetHand().Count;
                DuelCalculator.AddDrawExecutions(builder, playerNo, count, false);
            }
            builder.Add(new SetPhase(playerNo, duel.GetNextPhase(Phase.DrawPhase), 0));
            return builder.Executions;
        }
    }

    /// <summary>
    /// Closes the turn: the turn player's per-turn marks are cleared and the other side's turn
    /// begins. The turn count rises when Player2's turn ends.
    /// </summary>
    public class EndTurnEndPhase : DuelActionEndPhaseBase
    {
        /// <summary>
        /// Per-turn marks cleared at turn end. DiscardCard is the mark that limits ReplaceCard to
        /// once a turn.
        /// </summary>
        private static readonly PlayerFlag[] TurnFlags =
        {
            PlayerFlag.DrawCard, PlayerFlag.DiscardCard, PlayerFlag.BattleLineAttackOccurred, PlayerFlag.ActionCardUsed,
        };

        public EndTurnEndPhase(PlayerNo playerNo) : base(playerNo)
        {
        }

        protected override Phase EndingPhase
        {
            get { return Phase.TurnEndPhase; }
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var player = duel.GetPlayer(playerNo);
            foreach (var flag in TurnFlags)
            {
                // An unset execution is only added for a flag that is actually set.
                if (player.HasFlag(flag))
                {
                    executions.Add(new UnsetPlayerFlag(playerNo, flag));
                }
            }

            var next = playerNo.GetOppositePlayerNo();
            executions.Add(new SetTurnSide(next));
            // The turn count rises only after Player2's turn, so both sides share one number. For
            // example, in turn 3 Player1's end passes to Player2 in turn 3, and Player2's end
            // moves the duel to turn 4.
            if (playerNo == PlayerNo.Player2)
            {
                executions.Add(new SetTurn(duel.Turn + 1));
            }
            // Set directly to TurnBeginPhase for the other player, rather than through
            // GetNextPhase.
            executions.Add(new SetPhase(next, Phase.TurnBeginPhase, 0));
            return executions;
        }
    }

    /// <summary>
    /// Recruits a character card from the hand onto an empty slot. Unless the player may recruit
    /// without limit, this ends the main phase.
    /// </summary>
    public class DuelActionRecruitCharacter : DuelActionBase, IDuelAIUsableAction
    {
        [JsonProperty]
        public readonly int cardId;

        [JsonProperty]
        public readonly SlotEnum slotEnum;

        public DuelActionRecruitCharacter(PlayerNo playerNo, int cardId, SlotEnum slotEnum) : base(playerNo)
        {
            this.cardId = cardId;
            this.slotEnum = slotEnum;
        }

        public override bool Validate(Duel duel)
        {
            // The checks fail fast in this order: duel state and turn, the duel-wide hand lock,
            // the card, its type, its cost, and finally the slot.
            if (duel.IsDuelEnd || duel.Phase != Phase.MainPhase || duel.TurnSide != playerNo)
            {
                return false;
            }

            if (duel.HasFlag(DuelFlag.DisableUseHand))
            {
                return false;
            }

            var player = duel.GetPlayer(playerNo);
            var card = player.GetHand().FindCardById(cardId);
            // The card must be in the hand by id and must also be available.
            if (card == null || !card.IsCardAvailable)
            {
                return false;
            }

            if (!duel.CardFactory.GetCardData(card).cardType.IsCharacterCard())
            {
                return false;
            }

            // For example, a cost of 4 against 3 resource fails, unless the player ignores
            // resource costs.
            if (!player.IgnoreConsumeResource && player.GetCardCost(card.CardCost) > player.ResourceCount)
            {
                return false;
            }

            return DuelCalculator.IsRecruitableSlot(duel, slotEnum);
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var player = duel.GetPlayer(playerNo);
            var card = player.GetHand().FindCardById(cardId);
            int cost = player.IgnoreConsumeResource ? 0 : player.GetCardCost(card.CardCost);

            executions.Add(new SetPlayerResourceCount(playerNo, player.ResourceCount - cost, -cost, -1, false));
            // The target slot's resource is read from the state before the recruit and goes with
            // the recruit.
            executions.Add(new RecruitCharacter(playerNo, cardId, slotEnum, duel.Battlefield.GetSlot(slotEnum).GetResource()));
            // The action log gets "Recruit" with the card name; the use and shown records follow.
            executions.Add(new ActionRecord(playerNo, new List<string> { "Recruit", card.Name }));
            executions.Add(new UseCardRecord(playerNo, UseCardEnum.CharacterCard.ToString(), card.Name));
            executions.Add(new ShowedCardRecord(playerNo, card.Name, card.Level));

            // With RecruitUnlimited the main phase stays open, so the player may recruit again.
            if (!player.HasFlag(PlayerFlag.RecruitUnlimited))
            {
                executions.Add(new SetPhase(playerNo, duel.GetNextPhase(Phase.MainPhase), 0));
            }
            return executions;
        }

        public bool IsSameAction(IDuelAIUsableAction action)
        {
            var other = action as DuelActionRecruitCharacter;
            return other != null && other.playerNo == playerNo && other.cardId == cardId && other.slotEnum == slotEnum;
        }
    }

    /// <summary>
    /// Moves a character one step, diagonals included. Stepping onto an enemy attacks it: the
    /// attacker takes the slot if the defender falls and the attacker stands. Either way the move
    /// ends the main phase.
    /// </summary>
    public class DuelActionMoveCharacter : DuelActionBase, IDuelAIUsableAction
    {
        [JsonProperty]
        public readonly SlotEnum startSlotEnum;

        [JsonProperty]
        public readonly SlotEnum endSlotEnum;

        public DuelActionMoveCharacter(PlayerNo playerNo, SlotEnum startSlotEnum, SlotEnum endSlotEnum) : base(playerNo)
        {
            this.startSlotEnum = startSlotEnum;
            this.endSlotEnum = endSlotEnum;
        }

        public override bool Validate(Duel duel)
        {
            if (duel.IsDuelEnd || duel.Phase != Phase.MainPhase || duel.TurnSide != playerNo)
            {
                return false;
            }

            // Adjacency, ownership and attack legality are left to
            // DuelCalculator.CanMoveCharacter.
            return DuelCalculator.CanMoveCharacter(duel, playerNo, startSlotEnum, endSlotEnum);
        }

        public override List<IExecution> Process(Duel duel)
        {
            var builder = new ExecutionBuilder(duel);
            var start = duel.Battlefield.GetSlot(startSlotEnum);
            var end = duel.Battlefield.GetSlot(endSlotEnum);
            var mover = start.GetCharacter();
            var defender = end.GetCharacter();

            if (defender == null)
            {
                // An empty target slot means a plain move. IsTriggerUsable and the target slot's
                // resource are read before the move.
                builder.Add(new MoveCharacter(mover.CardId, startSlotEnum, endSlotEnum, mover.IsTriggerUsable(), end.GetResource()));
                builder.Add(new ActionRecord(playerNo, new List<string> { "Move", mover.Name }));
            }
            else
            {
                // An occupied target slot means an attack; the outcome, including who takes the
                // slot, comes from the calculator helper.
                DuelCalculator.AddMoveAttackExecutions(builder, mover.CardId, defender.CardId);
                builder.Add(new ActionRecord(playerNo, new List<string> { "Attack", mover.Name }));
            }

            // Both branches end the main phase. Unlike a recruit, no flag lets a move keep it
            // open.
            builder.Add(new SetPhase(playerNo, duel.GetNextPhase(Phase.MainPhase), 0));
            return builder.Executions;
        }

        public bool IsSameAction(IDuelAIUsableAction action)
        {
            var other = action as DuelActionMoveCharacter;
            return other != null && other.playerNo == playerNo && other.startSlotEnum == startSlotEnum && other.endSlotEnum == endSlotEnum;
        }
    }

    /// <summary>
    /// Discards hand cards and draws as many, once per turn, before the turn player's main phase
    /// is over.
    /// </summary>
    public class ReplaceCard : DuelActionBase
    {
        [JsonProperty]
        public readonly List<int> cardIdList;

        public ReplaceCard(PlayerNo playerNo, List<int> cardIdList) : base(playerNo)
        {
            this.cardIdList = cardIdList ?? new List<int>();
        }

        public override bool Validate(Duel duel)
        {
            if (duel.IsDuelEnd || duel.TurnSide != playerNo)
            {
                return false;
            }

            // Allowed from turn begin through the main phase, but not once the battle-line, draw
            // or end phases have started.
            if (duel.Phase != Phase.TurnBeginPhase && duel.Phase != Phase.EveryTurnTriggerPhase && duel.Phase != Phase.MainPhase)
            {
                return false;
            }

            if (duel.HasFlag(DuelFlag.DisableCardReplace))
            {
                return false;
            }

            var player = duel.GetPlayer(playerNo);
            // A set DiscardCard flag stops a second replace in the same turn; EndTurnEndPhase
            // clears it. CantNotDiscard also blocks the action.
            if (player.HasFlag(PlayerFlag.DiscardCard) || player.HasFlag(PlayerFlag.CantNotDiscard))
            {
                return false;
            }

            var hand = player.GetHand();
            // The list must be non-empty, have no repeated ids and name only cards in the hand.
            // For example, [4, 4] fails even if card 4 is held.
            return cardIdList.Count > 0 && cardIdList.Distinct().Count() == cardIdList.Count && cardIdList.All(hand.HasCard);
        }

        public override List<IExecution> Process(Duel duel)
        {
            var builder = new ExecutionBuilder(duel);
            // Names are read from the current state for the discard log.
            var names = cardIdList.Select(duel.GetCardName).ToList();
            // A copy of the id list is handed over, so the execution does not share the action's
            // own list.
            builder.Add(new DiscardCard(playerNo, new List<int>(cardIdList)));
            builder.Add(new RecordDiscardDuelLog(playerNo, names, duel.DuelType.IsDiscardVisualized()));
            // Draws exactly as many cards as were discarded.
            DuelCalculator.AddDrawExecutions(builder, playerNo, cardIdList.Count, true);
            return builder.Executions;
        }
    }

    /// <summary>
    /// The player concedes; the other side wins.
    /// </summary>
    public class DuelActionGiveUpDuel : DuelActionBase
    {
        public DuelActionGiveUpDuel(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            // Accepted from either player in any phase and on either side's turn; only
            // DisableEndDuel stops it.
            return !duel.IsDuelEnd && !duel.HasFlag(DuelFlag.DisableEndDuel);
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution> { new EndDuel(playerNo.GetOppositePlayerNo(), true) };
        }
    }

    /// <summary>
    /// A scripted duel reports the phase it is showing, so that the scenario can act in it.
    /// </summary>
    public class DoPhaseAction : DuelActionBase
    {
        [JsonProperty]
        public readonly Phase phase;

        public DoPhaseAction(PlayerNo playerNo, Phase phase) : base(playerNo)
        {
            this.phase = phase;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.IsDuelEnd && duel.Phase == phase;
        }

        public override List<IExecution> Process(Duel duel)
        {
            // Returns nothing to apply; the action's only effect is that it validates in the named
            // phase.
            return new List<IExecution>();
        }
    }

    /// <summary>
    /// After each action of a wave stage: the wave's progress is reported, and the wave ends once
    /// its enemies are gone.
    /// </summary>
    public class WaveProgressAction : DuelActionBase
    {
        public WaveProgressAction(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            return !duel.IsDuelEnd && duel.Wave != null;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            // The enemy is the side opposite MyPlayerNo, whoever sent the action.
            var enemy = duel.MyPlayerNo.GetOppositePlayerNo();
            var aiPlayer = duel.GetAIPlayer(enemy);
            int enemyCount = duel.Battlefield.GetCharacterSlots(enemy).Count;
            int knockOuts = duel.GetPlayer(duel.MyPlayerNo).Records.Get(ObjectiveType.KnockOut);
            // Damage taken is MaxHp minus HP; for example, 30 max and 22 left report 8.
            executions.Add(new UpdateWaveProgress(knockOuts, duel.GetPlayer(duel.MyPlayerNo).MaxHp - duel.GetPlayer(duel.MyPlayerNo).HP,
                duel.WaveTurn));

            // A side without an AIPlayer counts as having no wave cards left.
            bool waveDeckUsedUp = aiPlayer == null || aiPlayer.GetWaveDeckData() == null;
            // The wave ends only when no enemy characters remain, the wave deck is used up and
            // WaveTurn is above 0. The last check keeps a wave from ending before its first turn.
            if (enemyCount == 0 && waveDeckUsedUp && duel.WaveTurn > 0)
            {
                executions.Add(new EndWave((Wave.Number)(int)duel.Wave.No, true));
            }
            return executions;
        }
    }

    public class DuelActionRestartTurnTimer : DuelActionBase
    {
        public DuelActionRestartTurnTimer(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            return !duel.IsDuelEnd && duel.Phase == Phase.MainPhase;
        }

        public override List<IExecution> Process(Duel duel)
        {
            // Seconds left until MainPhaseEndTime, never below 0. For example, an end time 12.5 s
            // away gives 12.5, and a past end time gives 0.
            float left = (float)Math.Max(0, (duel.MainPhaseEndTime - DateTime.UtcNow).TotalSeconds);
            // The timer restarts for the turn side, not for the acting player; Validate does not
            // check whose turn it is.
            return new List<IExecution> { new RestartTurnTimer(duel.TurnSide, left) };
        }
    }
}
