using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Action;

namespace EvtaRel.Duel.AI
{
    /// <summary>
    /// The AI's judgement: it plays each candidate action on a copy of the duel and scores the
    /// position it leaves, weighting each ScoreCase by the AI's AIScore.
    /// </summary>
    public static class AICalculator
    {
        private const float WinScore = 100000f;

        /// <summary>
        /// A copy of the duel after the action and everything it sets off.
        /// </summary>
        public static Duel SimulateActionForAI(Duel duel, IDuelAction action)
        {
            var simulated = (Duel)duel.Clone();
            DuelProcessor.ExecuteAction(simulated, action);
            return simulated;
        }

        /// <summary>
        /// How much better the position after is than before for the player: each case's change
        /// times its weight, so a case the AI wants to fall (the opponent's) has a negative weight.
        /// A won duel outweighs everything, a lost one likewise counts against. With no AIScore the
        /// player's cases weigh 1 and the opponent's -1.
        /// </summary>
        public static float CalculateDuelScore(Duel before, Duel after, PlayerNo playerNo, AIScore aiScore)
        {
            if (after.IsDuelEnd && after.Winner == playerNo) return WinScore;
            if (after.IsDuelEnd && after.Winner == playerNo.GetOppositePlayerNo()) return -WinScore;

            float score = 0f;
            foreach (ScoreCase scoreCase in Enum.GetValues(typeof(ScoreCase)))
            {
                float weight = aiScore != null ? aiScore.Get(scoreCase) : IsOpponentCase(scoreCase) ? -1f : 1f;
                if (weight == 0f) continue;
                score += weight * (Measure(after, playerNo, scoreCase) - Measure(before, playerNo, scoreCase));
            }
            return score;
        }

        private static bool IsOpponentCase(ScoreCase scoreCase)
        {
            return scoreCase.ToString().StartsWith("Opponent", StringComparison.Ordinal);
        }

        private static float Measure(Duel duel, PlayerNo playerNo, ScoreCase scoreCase)
        {
            var opponentNo = playerNo.GetOppositePlayerNo();
            switch (scoreCase)
            {
                case ScoreCase.OpponentLeaderHp: return duel.GetPlayer(opponentNo).HP;
                case ScoreCase.MyCharacterAttack: return duel.Battlefield.GetCharacters(playerNo).Sum(c => c.GetAttack());
                case ScoreCase.OpponentCharacterAttack: return duel.Battlefield.GetCharacters(opponentNo).Sum(c => c.GetAttack());
                case ScoreCase.MyCharacterHp: return duel.Battlefield.GetCharacters(playerNo).Sum(c => Math.Max(0, c.GetHp()));
                case ScoreCase.OpponentCharacterHp: return duel.Battlefield.GetCharacters(opponentNo).Sum(c => Math.Max(0, c.GetHp()));
                case ScoreCase.MyNeighbor: return CountNeighbors(duel, playerNo, true);
                case ScoreCase.OpponentNeighbor: return CountNeighbors(duel, opponentNo, true);
                case ScoreCase.MyNeighborEnemy: return CountNeighbors(duel, playerNo, false);
                case ScoreCase.OpponentNeighborEnemy: return CountNeighbors(duel, opponentNo, false);
                case ScoreCase.MyResourceCount: return duel.GetPlayer(playerNo).ResourceCount;
                case ScoreCase.OpponentResourceCount: return duel.GetPlayer(opponentNo).ResourceCount;
                case ScoreCase.MyMatchableCount: return CountMatchable(duel, playerNo);
                case ScoreCase.OpponentMatchableCount: return CountMatchable(duel, opponentNo);
                case ScoreCase.ActionCardRemains:
                    return duel.GetPlayer(playerNo).GetHand().GetCardList().Count(card => duel.CardFactory.GetCardData(card).cardType == CardType.EventCard);
                default: return 0f;
            }
        }

        /// <summary>
        /// Pairs of neighbouring characters of the player with an ally (allies) or an enemy.
        /// </summary>
        private static int CountNeighbors(Duel duel, PlayerNo playerNo, bool allies)
        {
            int count = 0;
            foreach (var slot in duel.Battlefield.GetCharacterSlots(playerNo))
            {
                foreach (var near in duel.Battlefield.GetNearSlots(slot.SlotEnum))
                {
                    var character = near.GetCharacter();
                    if (character != null && (character.Controller == playerNo) == allies) count++;
                }
            }
            return count;
        }

        private static int CountMatchable(Duel duel, PlayerNo playerNo)
        {
            return duel.Battlefield.GetCharacterNotExistSlots().Count(slot => IsMatchable(duel, playerNo, slot.SlotEnum));
        }

        /// <summary>
        /// Whether a character of the player on the slot would complete a battle line; with
        /// exceptSlot, as if the character on it had left (a move from it).
        /// </summary>
        public static bool IsMatchable(Duel duel, PlayerNo playerNo, SlotEnum slotEnum, SlotEnum? exceptSlot = null)
        {
            foreach (var line in Battlefield.AllLineSlotEnums)
            {
                if (!line.Contains(slotEnum)) continue;
                bool complete = line.All(lineSlot =>
                {
                    if (lineSlot == slotEnum) return true;
                    if (exceptSlot.HasValue && lineSlot == exceptSlot.Value) return false;
                    var character = duel.Battlefield.GetSlot(lineSlot).GetCharacter();
                    return character != null && character.Controller == playerNo && !character.HasFlag(CharacterFlag.CanNotMatch);
                });
                if (complete) return true;
            }
            return false;
        }

        /// <summary>
        /// The action with the highest score; the first of equal ones. Null when there is none.
        /// </summary>
        public static IDuelAction SelectBestAction(List<AIActionScorePair> actionScorePairs)
        {
            AIActionScorePair best = null;
            foreach (var pair in actionScorePairs)
            {
                if (best == null || pair.Score > best.Score) best = pair;
            }
            return best == null ? null : best.Action;
        }

        /// <summary>
        /// Drops the invalid candidates from actions, scores the rest and returns the best, which
        /// the AI player remembers. Null when no candidate is valid.
        /// </summary>
        public static IDuelAction CalculateAction(Duel duel, PlayerNo playerNo, AIPlayer aiPlayer, ref List<IDuelAction> actions)
        {
            actions = actions.Where(action => DuelProcessor.ValidateAction(duel, action)).ToList();
            var aiScore = aiPlayer == null ? null : aiPlayer.AIScore;
            var pairs = actions.Select(action => new AIActionScorePair(action,
                CalculateDuelScore(duel, SimulateActionForAI(duel, action), playerNo, aiScore))).ToList();
            var best = SelectBestAction(pairs);
            if (best != null && aiPlayer != null)
            {
                aiPlayer.Rememberance.EnqueueAction(best);
            }
            return best;
        }

        /// <summary>
        /// Leaves out the actions the AI took last, unless that leaves nothing.
        /// </summary>
        public static List<IDuelAction> FilterRecentAction(List<IDuelAction> actions, AIPlayer aiPlayer)
        {
            var filtered = actions.Where(action => !aiPlayer.Rememberance.ContainsAction(action)).ToList();
            return filtered.Count > 0 ? filtered : actions;
        }

        /// <summary>
        /// Replaces the dearest hand card the player cannot pay for; null when every card is
        /// affordable or replacing is not allowed.
        /// </summary>
        public static IDuelAction CreateReplaceAction(Duel duel, PlayerNo playerNo)
        {
            var player = duel.GetPlayer(playerNo);
            var card = player.GetHand().GetCardList().Where(c => player.GetCardCost(c.CardCost) > player.ResourceCount)
                .OrderByDescending(c => c.CardCost).FirstOrDefault();
            if (card == null)
            {
                return null;
            }
            var action = new ReplaceCard(playerNo, new List<int> { card.CardId });
            return action.Validate(duel) ? action : null;
        }
    }
}
