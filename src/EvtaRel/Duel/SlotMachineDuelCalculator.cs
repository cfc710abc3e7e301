using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    /// <summary>
    /// The slot machine duel's rules. Each player holds one line of the battlefield (Player1 line
    /// 0, Player2 line 1). When both have stopped their machines, each machine gives a random card
    /// of its wheel: a character enters the player's first free slot, an event card goes to the
    /// hand. In the attack phase every character of the turn player strikes the enemy character
    /// in the same lane, or the enemy leader when the lane is empty.
    /// </summary>
    public static class SlotMachineDuelCalculator
    {
        public static int GetPlayerLine(PlayerNo playerNo)
        {
            return playerNo == PlayerNo.Player2 ? 1 : 0;
        }

        public static List<Slot> GetPlayerSlots(Duel duel, PlayerNo playerNo)
        {
            return duel.Battlefield.GetLineSlots(GetPlayerLine(playerNo));
        }

        /// <summary>
        /// The player can take a card from the machine: a free slot in its line and a card left on
        /// its wheel (or a deck to refill it from).
        /// </summary>
        public static bool CheckRecruitAble(Duel duel, PlayerNo playerNo)
        {
            var slotMachineDuel = duel as SlotMachineDuel;
            if (slotMachineDuel == null)
            {
                return false;
            }
            bool hasSlot = GetPlayerSlots(duel, playerNo).Any(slot => DuelCalculator.IsRecruitableSlot(duel, slot.SlotEnum));
            return hasSlot && (!slotMachineDuel.GetCardWheel(playerNo).IsEmpty || RefillCards(duel, playerNo).Count > 0);
        }

        public static bool HasUsableEventCard(Duel duel, PlayerNo playerNo)
        {
            var player = duel.GetPlayer(playerNo);
            if (player.HasFlag(PlayerFlag.ActionCardUsed) || player.HasFlag(PlayerFlag.CanNotUseEventCard))
            {
                return false;
            }
            return player.GetHand().GetCardList().Any(card => card.IsCardAvailable
                && duel.CardFactory.GetCardData(card).cardType == CardType.EventCard
                && player.GetCardCost(card.CardCost) <= player.ResourceCount);
        }

        public static List<IExecution> AddPlayerResource(Duel duel, PlayerNo playerNo, int count)
        {
            return DuelCalculator.CreateAddResourceExecutions(duel, playerNo, count);
        }

        /// <summary>
        /// Deck cards that are neither on the battlefield nor in the hand, to refill an empty wheel.
        /// </summary>
        private static List<CardDesc> RefillCards(Duel duel, PlayerNo playerNo)
        {
            var player = duel.GetPlayer(playerNo);
            return player.GetDeck().GetCards().Where(card => duel.Battlefield.FindSlot(card.CardId) == null
                && !player.GetHand().HasCard(card.CardId)).ToList();
        }

        public static List<IExecution> CreateRecruitFromSlotMachineExecutions(SlotMachineDuel duel)
        {
            var builder = new ExecutionBuilder(duel);
            var selected = new Dictionary<PlayerNo, List<SlotMachineSelectedCardInfo>>();
            var picks = new List<KeyValuePair<PlayerNo, CardDesc>>();

            foreach (var playerNo in Duel.GetPlayerNoList())
            {
                selected[playerNo] = new List<SlotMachineSelectedCardInfo>();
                if (!CheckRecruitAble(builder.Duel, playerNo))
                {
                    continue;
                }

                var wheel = ((SlotMachineDuel)builder.Duel).GetCardWheel(playerNo);
                if (wheel.IsEmpty)
                {
                    builder.Add(new SetCardWheel(playerNo, RefillCards(builder.Duel, playerNo).Select(card => card.CardId).ToList()));
                    wheel = ((SlotMachineDuel)builder.Duel).GetCardWheel(playerNo);
                }
                var cards = wheel.GetCardList();
                picks.Add(new KeyValuePair<PlayerNo, CardDesc>(playerNo, cards[builder.Duel.Random.Next(cards.Count)]));
            }

            var executions = new List<IExecution>();
            foreach (var pick in picks)
            {
                var playerNo = pick.Key;
                var card = pick.Value;
                var info = new SlotMachineSelectedCardInfo { CardId = card.CardId, CardName = card.Name };
                executions.Add(new RemoveCharacterFromCardWheel(playerNo, card.CardId, card.Name));
                if (duel.CardFactory.GetCardData(card).cardType.IsCharacterCard())
                {
                    var slot = GetPlayerSlots(builder.Duel, playerNo).First(s => DuelCalculator.IsRecruitableSlot(builder.Duel, s.SlotEnum));
                    info.SlotEnum = slot.SlotEnum;
                    executions.Add(new RecruitCharacter(playerNo, card.CardId, slot.SlotEnum, slot.GetResource()));
                }
                else
                {
                    executions.Add(new AddHandCard(playerNo, card.CardId));
                }
                selected[playerNo].Add(info);
            }

            builder.Add(new SelectCardFromSlotMachine(selected[PlayerNo.Player1], selected[PlayerNo.Player2]));
            builder.AddRange(executions);
            return builder.Executions;
        }

        /// <summary>
        /// The turn player's strikes, lane by lane; the fallen leave when the state is settled. Every
        /// player may use an event card again afterwards.
        /// </summary>
        public static List<IExecution> CreateAttackPhaseExecutions(Duel duel)
        {
            var executions = new List<IExecution>();
            var attackerNo = duel.TurnSide;
            var defenderNo = attackerNo.GetOppositePlayerNo();
            var defenderPlayer = duel.GetPlayer(defenderNo);
            var ownSlots = GetPlayerSlots(duel, attackerNo);
            var enemySlots = GetPlayerSlots(duel, defenderNo);
            int leaderHp = defenderPlayer.HP;
            var hpLeft = new Dictionary<int, int>();
            var results = new List<CombatPerSlotResult>();

            for (int lane = 0; lane < Battlefield.Column; lane++)
            {
                var attacker = ownSlots[lane].GetCharacter();
                if (attacker == null || attacker.HasFlag(CharacterFlag.CanNotAttack))
                {
                    continue;
                }

                var defender = enemySlots[lane].GetCharacter();
                if (defender != null && Hp(hpLeft, defender) > 0)
                {
                    int damage = attacker.GetAttack();
                    var defenderResult = DuelCalculator.CreateCharacterResult(enemySlots[lane], defender, damage);
                    defenderResult.Hp = Hp(hpLeft, defender) - damage;
                    hpLeft[defender.CardId] = defenderResult.Hp;
                    results.Add(new CombatPerSlotCharacterResult
                    {
                        Attacker = DuelCalculator.CreateCharacterResult(ownSlots[lane], attacker, 0),
                        Defender = defenderResult,
                    });
                }
                else
                {
                    int damage = defenderPlayer.IgnoreDamage ? 0 : attacker.GetAttack();
                    leaderHp -= damage;
                    results.Add(new CombatPerSlotLeaderResult
                    {
                        Attacker = DuelCalculator.CreateCharacterResult(ownSlots[lane], attacker, 0),
                        Leader = new CombatLeaderResult { PlayerNo = defenderNo, Damage = damage, HpRemains = leaderHp },
                    });
                }
            }

            if (results.Count > 0)
            {
                executions.Add(new SlotMachineCombat(results));
            }

            foreach (var playerNo in Duel.GetPlayerNoList())
            {
                if (duel.GetPlayer(playerNo).HasFlag(PlayerFlag.ActionCardUsed))
                {
                    executions.Add(new UnsetPlayerFlag(playerNo, PlayerFlag.ActionCardUsed));
                }
            }
            return executions;
        }

        private static int Hp(Dictionary<int, int> hpLeft, Character character)
        {
            int hp;
            return hpLeft.TryGetValue(character.CardId, out hp) ? hp : character.GetHp();
        }
    }
}
