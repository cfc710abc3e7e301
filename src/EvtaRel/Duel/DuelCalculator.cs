using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace EvtaRel.Duel
{
    /// <summary>
    /// The duel's rules as calculations: stats by level, damage and knock outs, battle lines,
    /// fights, cosmic cubes, drawing. The Create methods return executions and change nothing; the
    /// Add methods append to an ExecutionBuilder, whose copy of the duel follows each step.
    /// </summary>
    public static class DuelCalculator
    {
        #region Stats

        /// <summary>
        /// The attack of a card at a level: the table's percent bonus of the rarity at that level,
        /// plus the AI penalty percent, raise the base value (rounded down).
        /// </summary>
        public static int GetCharacterAttackByLevel(this int attack, Dictionary<string, List<int>> enhanceTable, int level, CardRarity rarity,
            int aiPenaltyAddStatRatio = 0)
        {
            return ApplyLevel(attack, enhanceTable, level, rarity, aiPenaltyAddStatRatio);
        }

        public static int GetCharacterHpByLevel(this int hp, Dictionary<string, List<int>> enhanceTable, int level, CardRarity rarity,
            int aiPenaltyAddStatRatio = 0)
        {
            return ApplyLevel(hp, enhanceTable, level, rarity, aiPenaltyAddStatRatio);
        }

        private static int ApplyLevel(int value, Dictionary<string, List<int>> enhanceTable, int level, CardRarity rarity, int aiPenaltyAddStatRatio)
        {
            int percent = aiPenaltyAddStatRatio;
            List<int> bonuses;
            if (enhanceTable != null && rarity != null && enhanceTable.TryGetValue(rarity.RawValue, out bonuses) && bonuses.Count > 0)
            {
                int index = Math.Min(Math.Max(level, 1), bonuses.Count) - 1;
                percent += bonuses[index];
            }
            return value * (100 + percent) / 100;
        }

        public static bool IsCharacterCard(Duel duel, int cardId)
        {
            var card = duel.FindCardDesc(cardId);
            return card != null && duel.CardFactory.GetCardData(card).cardType.IsCharacterCard();
        }

        /// <summary>
        /// Card effects fire unless the battle config switches them off or a campaign stage holds
        /// them back.
        /// </summary>
        public static bool IsTriggerEnabled(Duel duel, PlayerNo playerNo)
        {
            return duel.BattleConfig.EnableTrigger && !duel.HasFlag(DuelFlag.CampaignDisableTrigger);
        }

        /// <summary>
        /// An event card is reusable when its effect says so (parameter Reusable at its level); it
        /// then stays in the hand after use.
        /// </summary>
        public static bool IsActionCardReusable(Duel duel, int cardId)
        {
            var card = duel.FindCardDesc(cardId);
            if (card == null) return false;
            var triggers = duel.TriggerTable.GetTriggerDatas(card.Name);
            if (triggers == null) return false;
            foreach (var trigger in triggers)
            {
                string value;
                if (trigger.GetParameters(card.Level).TryGetValue(ParamType.Reusable.ToString(), out value)
                    && (value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Geometry

        public static float GetSlotDistance(Slot a, Slot b)
        {
            return GetSlotDistance(a.SlotEnum, b.SlotEnum);
        }

        /// <summary>
        /// Straight-line distance between slot centres, one slot apart counting 1.
        /// </summary>
        public static float GetSlotDistance(SlotEnum a, SlotEnum b)
        {
            int line = a.GetLine() - b.GetLine();
            int lane = a.GetLane() - b.GetLane();
            return (float)Math.Sqrt(line * line + lane * lane);
        }

        /// <summary>
        /// A stable sort: slots with equal keys keep their order.
        /// </summary>
        public static List<Slot> GetSortedList<T>(List<Slot> slots, Func<Slot, T> keySelector, bool isAscending) where T : IComparable<T>
        {
            var comparer = Comparer<T>.Create((x, y) => x.CompareTo(y));
            return isAscending ? slots.OrderBy(keySelector, comparer).ToList() : slots.OrderByDescending(keySelector, comparer).ToList();
        }

        #endregion

        #region Recruit and move

        /// <summary>
        /// A slot takes a recruit when it holds no character, is not locked and allows recruiting.
        /// </summary>
        public static bool IsRecruitableSlot(Duel duel, SlotEnum slotEnum)
        {
            var slot = duel.Battlefield.GetSlot(slotEnum);
            return slot.GetCharacter() == null && slot.AbleToRecruit() && !slot.IsLocked();
        }

        /// <summary>
        /// A character of the player steps to a neighbouring slot: an empty one it may move to, or
        /// one holding an enemy it may attack.
        /// </summary>
        public static bool CanMoveCharacter(Duel duel, PlayerNo playerNo, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            if (duel.HasFlag(DuelFlag.DisableCharacterMove))
            {
                return false;
            }

            var start = duel.Battlefield.GetSlot(startSlotEnum);
            var mover = start.GetCharacter();
            if (mover == null || mover.Controller != playerNo || start.HasFlag(SlotFlag.DisableMoveFrom))
            {
                return false;
            }

            if (mover.HasFlag(CharacterFlag.CanNotMove) || mover.HasFlag(CharacterFlag.Moved) || mover.HasFlag(CharacterFlag.JustEntered))
            {
                return false;
            }

            if (!SlotEnumHelper.IsNeighborSlotEnum(startSlotEnum, endSlotEnum))
            {
                return false;
            }

            var end = duel.Battlefield.GetSlot(endSlotEnum);
            var target = end.GetCharacter();
            if (target == null)
            {
                return end.AbleToMove() && !end.IsLocked();
            }

            return target.Controller != playerNo && !mover.HasFlag(CharacterFlag.CanNotAttack) && !end.HasFlag(SlotFlag.LockedSlot);
        }

        /// <summary>
        /// The fight of an attacker stepping onto a defender: the defender takes the attacker's
        /// attack and, still able to, strikes back with counterRatio of its own (rounded down). A
        /// ranged attacker, a defender that may not counter, or an exhausted defender (unless the
        /// battle config lets it) takes no counter, nor does anyone while half damage counters are
        /// off.
        /// </summary>
        public static CombatPerSlotCharacterResult MoveCombatResult(Duel duel, int attackerId, int defenderId, float counterRatio)
        {
            var attackerSlot = duel.Battlefield.FindSlot(attackerId);
            var defenderSlot = duel.Battlefield.FindSlot(defenderId);
            var attacker = attackerSlot.GetCharacter();
            var defender = defenderSlot.GetCharacter();

            int damageToDefender = attacker.GetAttack();
            int counter = 0;
            bool exhausted = defender.HasFlag(CharacterFlag.BattleLineAttack) && !duel.BattleConfig.ExhaustCanCounterAttack;
            if (!attacker.IsRange && !defender.HasFlag(CharacterFlag.CanNotCounterAttack) && !exhausted
                && !duel.HasFlag(DuelFlag.DisableHalfDamageCounter))
            {
                counter = (int)Math.Floor(defender.GetAttack() * counterRatio);
            }

            return new CombatPerSlotCharacterResult
            {
                Attacker = CreateCharacterResult(attackerSlot, attacker, counter),
                Defender = CreateCharacterResult(defenderSlot, defender, damageToDefender),
            };
        }

        public static CombatCharacterResult CreateCharacterResult(Slot slot, Character character, int damage)
        {
            return new CombatCharacterResult
            {
                CardID = character.CardId,
                CardName = character.Name,
                PlayerNo = character.Controller,
                SlotEnum = slot.SlotEnum,
                Attack = character.GetAttack(),
                Damage = damage,
                Hp = character.Immortal() ? Math.Max(1, character.GetHp() - damage) : character.GetHp() - damage,
            };
        }

        private static bool Immortal(this Character character)
        {
            return character.HasFlag(CharacterFlag.Immortal) || character.HasFlag(CharacterFlag.Unbeatable);
        }

        /// <summary>
        /// The player's character on start attacking the enemy on end, foreseen; null when either
        /// slot lacks its character.
        /// </summary>
        public static CombatSimulationInfo CombatSimulation(Duel duel, PlayerNo playerNo, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            var attacker = duel.Battlefield.GetSlot(startSlotEnum).GetCharacter();
            var defender = duel.Battlefield.GetSlot(endSlotEnum).GetCharacter();
            if (attacker == null || defender == null || attacker.Controller != playerNo || defender.Controller == playerNo)
            {
                return null;
            }

            var result = MoveCombatResult(duel, attacker.CardId, defender.CardId, DuelConstant.DefenderCounterRatio);
            return new CombatSimulationInfo
            {
                AttackerDamage = result.Attacker.Damage,
                DefenderDamage = result.Defender.Damage,
                IsAttackerDead = result.Attacker.IsDead,
                IsDefenderDead = result.Defender.IsDead,
            };
        }

        /// <summary>
        /// The attack of a move onto an enemy: the fight, the knock outs it causes, and the
        /// attacker taking the slot when the defender falls and the attacker stands.
        /// </summary>
        public static void AddMoveAttackExecutions(ExecutionBuilder builder, int attackerId, int defenderId)
        {
            var duel = builder.Duel;
            var result = MoveCombatResult(duel, attackerId, defenderId, DuelConstant.DefenderCounterRatio);
            builder.Add(new CombatCharacter(result));
            builder.Add(new ObjectiveRecord(result.Attacker.PlayerNo, ObjectiveType.AttackCharacter, 1));
            AddKnockOutExecutions(builder);

            var attackerSlot = builder.Duel.Battlefield.FindSlot(attackerId);
            var defenderSlot = builder.Duel.Battlefield.GetSlot(result.Defender.SlotEnum);
            if (attackerSlot != null && defenderSlot.GetCharacter() == null && !attackerSlot.HasFlag(SlotFlag.DisableMoveAfterAttack)
                && defenderSlot.AbleToMove())
            {
                var attacker = attackerSlot.GetCharacter();
                builder.Add(new MoveCharacter(attackerId, attackerSlot.SlotEnum, defenderSlot.SlotEnum, attacker.IsTriggerUsable(),
                    defenderSlot.GetResource()));
            }
            else if (attackerSlot != null)
            {
                builder.Add(new SetCharacterFlag(attackerId, CharacterFlag.Moved, true));
            }
        }

        /// <summary>
        /// Whether moving the character from start to end (taking the slot) gives its player a battle
        /// line; damage is what that player's battle lines would then deal.
        /// </summary>
        public static bool CanMakeBattleLineAfterMove(Duel duel, out int damage, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            damage = 0;
            var mover = duel.Battlefield.GetSlot(startSlotEnum).GetCharacter();
            if (mover == null)
            {
                return false;
            }

            var simulated = (Duel)duel.Clone();
            var start = simulated.Battlefield.GetSlot(startSlotEnum);
            var end = simulated.Battlefield.GetSlot(endSlotEnum);
            var character = start.GetCharacter();
            start.RemoveCharacter();
            end.RemoveCharacter();
            end.SetCharacter(character);

            var lines = GetBattleLines(simulated, mover.Controller);
            if (!lines.Any(line => line.Contains(endSlotEnum)))
            {
                return false;
            }
            damage = GetBattleLineDamage(simulated, mover.Controller);
            return true;
        }

        /// <summary>
        /// What the player's battle lines would deal with the card recruited on the slot.
        /// </summary>
        public static int GetBattleLineAttackDamageAfterRecruit(Duel duel, PlayerNo playerNo, CardDesc card, SlotEnum slotEnum)
        {
            var simulated = (Duel)duel.Clone();
            var desc = (CardDesc)card.Clone();
            desc.Controller = playerNo;
            var character = new Character(simulated, desc, simulated.CardFactory.GetCardData(desc));
            simulated.Battlefield.GetSlot(slotEnum).SetCharacter(character);
            return GetBattleLineDamage(simulated, playerNo);
        }

        /// <summary>
        /// For each empty slot where recruiting the card makes a new battle line, the damage the
        /// player's battle lines would then deal.
        /// </summary>
        public static EnumDictionary<SlotEnum, int> GetRecommendRecruitMatchingSlots(Duel duel, PlayerNo playerNo, int cardId)
        {
            var result = new EnumDictionary<SlotEnum, int>();
            var card = duel.FindCardDesc(cardId);
            if (card == null || !duel.CardFactory.GetCardData(card).cardType.IsCharacterCard())
            {
                return result;
            }

            int before = GetBattleLines(duel, playerNo).Count;
            foreach (var slot in duel.Battlefield.GetCharacterNotExistSlots())
            {
                if (!IsRecruitableSlot(duel, slot.SlotEnum)) continue;
                var simulated = (Duel)duel.Clone();
                var desc = (CardDesc)card.Clone();
                desc.Controller = playerNo;
                simulated.Battlefield.GetSlot(slot.SlotEnum).SetCharacter(new Character(simulated, desc, simulated.CardFactory.GetCardData(desc)));
                if (GetBattleLines(simulated, playerNo).Count > before)
                {
                    result[slot.SlotEnum] = GetBattleLineDamage(simulated, playerNo);
                }
            }
            return result;
        }

        #endregion

        #region Battle lines

        /// <summary>
        /// The player's battle lines: every line of the battlefield whose slots all hold characters
        /// the player controls, none of which may not match.
        /// </summary>
        public static List<List<SlotEnum>> GetBattleLines(Duel duel, PlayerNo playerNo)
        {
            var lines = new List<List<SlotEnum>>();
            if (duel.Battlefield.BattlefieldType != BattlefieldType.Standard)
            {
                return lines;
            }

            foreach (var line in Battlefield.AllLineSlotEnums)
            {
                bool complete = line.All(slotEnum =>
                {
                    var character = duel.Battlefield.GetSlot(slotEnum).GetCharacter();
                    return character != null && character.Controller == playerNo && !character.HasFlag(CharacterFlag.CanNotMatch);
                });
                if (complete)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }

        /// <summary>
        /// The characters of the player's battle lines, each once, in slot order.
        /// </summary>
        public static List<Character> GetBattleLineAttackers(Duel duel, PlayerNo playerNo)
        {
            return GetBattleLines(duel, playerNo).SelectMany(line => line).Distinct().OrderBy(slotEnum => (int)slotEnum)
                .Select(slotEnum => duel.Battlefield.GetSlot(slotEnum).GetCharacter()).ToList();
        }

        public static int GetBattleLineDamage(Duel duel, PlayerNo playerNo)
        {
            return GetBattleLineAttackers(duel, playerNo).Sum(character => character.GetAttack() * AttackCount(character));
        }

        private static int AttackCount(Character character)
        {
            return character.HasFlag(CharacterFlag.BattleLineTwice) ? 2 : 1;
        }

        /// <summary>
        /// Whether the character takes part in its player's battle line attack.
        /// </summary>
        public static bool IsBattleLineAttackContainsTargetCharacter(Duel duel, PlayerNo playerNo, int cardId, bool remainingForceAttack,
            bool remainingNormalAttack)
        {
            if (!remainingNormalAttack && !remainingForceAttack)
            {
                return false;
            }
            if (duel.GetPlayer(playerNo).HasFlag(PlayerFlag.DisableBattleLineAttack))
            {
                return false;
            }
            return GetBattleLineAttackers(duel, playerNo).Any(character => character.CardId == cardId);
        }

        /// <summary>
        /// The player's battle line attack: every character of its battle lines strikes the enemy
        /// leader with its attack (twice with BattleLineTwice), then is exhausted. An exhausted
        /// character keeps ExhaustedAttackPercent of its attack unless the duel or its battle config
        /// keeps the stat.
        /// </summary>
        public static void AddBattleLineAttackExecutions(ExecutionBuilder builder, PlayerNo playerNo)
        {
            var duel = builder.Duel;
            var player = duel.GetPlayer(playerNo);
            if (player.HasFlag(PlayerFlag.DisableBattleLineAttack))
            {
                return;
            }

            var attackers = GetBattleLineAttackers(duel, playerNo);
            if (attackers.Count == 0)
            {
                return;
            }

            var opponentNo = playerNo.GetOppositePlayerNo();
            var opponent = duel.GetPlayer(opponentNo);
            int hp = opponent.HP;
            int total = 0;
            var results = new List<CombatPerSlotLeaderResult>();
            foreach (var attacker in attackers)
            {
                var slot = duel.Battlefield.FindSlot(attacker.CardId);
                for (int i = 0; i < AttackCount(attacker); i++)
                {
                    int damage = opponent.IgnoreDamage ? 0 : attacker.GetAttack();
                    hp -= damage;
                    total += damage;
                    results.Add(new CombatPerSlotLeaderResult
                    {
                        Attacker = CreateCharacterResult(slot, attacker, 0),
                        Leader = new CombatLeaderResult { PlayerNo = opponentNo, Damage = damage, HpRemains = hp },
                    });
                }
            }

            builder.Add(new AllOutAttack(playerNo, results, hp <= 0, player.HP >= player.MaxHp,
                !duel.HasFlag(DuelFlag.UseSimpleAllOutAttack)));
            builder.Add(new RecordBattleLineAttackDuelLog(playerNo, attackers.Select(character => character.Name).ToList(), total));

            if (duel.HasFlag(DuelFlag.DisableBattleLineExhaust))
            {
                return;
            }

            bool keepStat = duel.BattleConfig.ExhaustNotReduceStat || duel.HasFlag(DuelFlag.DisableExhaustReduceStat);
            foreach (var attacker in attackers)
            {
                var character = builder.Duel.Battlefield.FindCharacter(attacker.CardId);
                if (character == null || character.HasFlag(CharacterFlag.BattleLineAttack)) continue;
                builder.Add(new SetCharacterFlag(character.CardId, CharacterFlag.BattleLineAttack, true));
                builder.Add(new SetCharacterGradientParallel(character.CardId, Character.GradientType.Exhausted, true));
                if (!keepStat)
                {
                    int attack = character.Attack * DuelConstant.ExhaustedAttackPercent / 100;
                    builder.Add(new SetCharacterAtk(character.CardId, attack, attack - character.Attack));
                }
            }
        }

        #endregion

        #region Damage and knock out

        /// <summary>
        /// Damage to a character: its HP drops (an immortal one keeps 1). A shield on its slot
        /// takes the blow instead and is used up, unless ignoreShield.
        /// </summary>
        public static List<IExecution> CreateDamageExecutions(Duel duel, int sourceId, int targetId, int damage, bool hasShot,
            AttackedType attackedType, bool ignoreShield = false)
        {
            var executions = new List<IExecution>();
            var slot = duel.Battlefield.FindSlot(targetId);
            if (slot == null || damage <= 0)
            {
                return executions;
            }

            var shield = slot.GetSlotCondition<SlotShieldCondition>();
            if (shield != null && !ignoreShield && attackedType != AttackedType.SlotDamage)
            {
                executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slot.SlotEnum, shield.ConditionId));
                return executions;
            }

            var character = slot.GetCharacter();
            int hp = character.GetHp() - damage;
            if (character.Immortal())
            {
                hp = Math.Max(1, hp);
            }
            executions.Add(new SetCharacterHp(targetId, hp, -damage, hasShot, true));
            if (attackedType == AttackedType.SlotDamage)
            {
                foreach (var condition in slot.SlotConditions.ToList())
                {
                    executions.AddRange(condition.ProcessSlotDamage(duel, slot.SlotEnum));
                }
            }
            return executions;
        }

        /// <summary>
        /// Heals a character by value, up to its maximum HP.
        /// </summary>
        public static List<IExecution> CreateHpEnhanceExecutions(Duel duel, int targetId, int value)
        {
            var executions = new List<IExecution>();
            var character = duel.Battlefield.FindCharacter(targetId);
            if (character == null)
            {
                return executions;
            }
            int hp = Math.Min(character.MaxHP, character.GetHp() + value);
            executions.Add(new SetCharacterHp(targetId, hp, hp - character.GetHp(), true, true));
            return executions;
        }

        /// <summary>
        /// Damage to a leader, unless it ignores damage.
        /// </summary>
        public static List<IExecution> CreateLeaderDamageExecutions(Duel duel, PlayerNo playerNo, int damage)
        {
            var player = duel.GetPlayer(playerNo);
            if (player.IgnoreDamage || damage <= 0)
            {
                return new List<IExecution>();
            }
            return new List<IExecution> { new SetLeaderHp(playerNo, player.HP - damage, damage, true, false) };
        }

        /// <summary>
        /// Knocks out every character whose HP has run out, unless knock outs are off: each one's
        /// knock out effects fire, then it leaves the battlefield.
        /// </summary>
        public static void AddKnockOutExecutions(ExecutionBuilder builder)
        {
            if (builder.Duel.HasFlag(DuelFlag.DisableKO))
            {
                return;
            }

            foreach (var slot in builder.Duel.Battlefield.GetCharacterSlots())
            {
                var character = slot.GetCharacter();
                if (character.GetHp() > 0)
                {
                    continue;
                }
                if (character.Immortal())
                {
                    builder.Add(new SetCharacterHp(character.CardId, 1, 1 - character.GetHp(), false, false));
                    continue;
                }

                builder.AddRange(TriggerProcessor.ProcessCharacterTrigger(builder.Duel, character, TriggerType.KnockOut, null));
                var current = builder.Duel.Battlefield.GetSlot(slot.SlotEnum).GetCharacter();
                if (current == null || current.CardId != character.CardId)
                {
                    continue;
                }
                bool exile = current.HasFlag(CharacterFlag.ExileAfterKnockOut);
                builder.Add(new KnockOutCharacter(current.CardId, slot.SlotEnum, exile));
                if (exile)
                {
                    builder.Add(new ExileAfterKnockOut(current.CardId, true));
                }
            }
        }

        #endregion

        #region Cards and resource

        /// <summary>
        /// Drops cosmic cubes of ShardsPerCube shards on random empty slots, as many as asked and as
        /// there are empty slots.
        /// </summary>
        public static List<IExecution> CreateDropCosmicCubeExecutions(Duel duel, PlayerNo playerNo, int count, bool createImmediately)
        {
            var executions = new List<IExecution>();
            var empty = duel.Battlefield.GetSlotEnumList().Where(slotEnum => duel.Battlefield.GetSlot(slotEnum).IsEmpty()).ToList();
            int conditionId = duel.ConditionId;
            for (int i = 0; i < count && empty.Count > 0; i++)
            {
                int index = duel.Random.Next(empty.Count);
                var slotEnum = empty[index];
                empty.RemoveAt(index);
                conditionId++;
                var cube = new CosmicCubeCondition(-1, conditionId, DuelConstant.ShardsPerCube, createImmediately);
                executions.Add(new RegisterConditionId(conditionId));
                executions.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(duel, slotEnum, cube));
            }
            return executions;
        }

        /// <summary>
        /// Adds resource to a player, up to its maximum.
        /// </summary>
        public static List<IExecution> CreateAddResourceExecutions(Duel duel, PlayerNo playerNo, int count)
        {
            var player = duel.GetPlayer(playerNo);
            int result = Math.Max(0, Math.Min(player.MaxResourceCount, player.ResourceCount + count));
            if (result == player.ResourceCount)
            {
                return new List<IExecution>();
            }
            return new List<IExecution> { new SetPlayerResourceCount(playerNo, result, result - player.ResourceCount, -1, false) };
        }

        /// <summary>
        /// Draws count cards from the top of the library, skipping names the duel keeps out of
        /// draws. An empty library is refilled with the used zone, shuffled.
        /// </summary>
        public static void AddDrawExecutions(ExecutionBuilder builder, PlayerNo playerNo, int count, bool isReplaced)
        {
            if (count <= 0)
            {
                return;
            }

            var player = builder.Duel.GetPlayer(playerNo);
            var drawable = DrawableCards(builder.Duel, player);
            if (drawable.Count < count && player.GetUsedZone().Count > 0)
            {
                var recycled = player.GetUsedZone().CardIdList.OrderBy(id => builder.Duel.Random.Next()).ToList();
                builder.Add(new AddCardToLibraryFromUsedZone(playerNo, recycled, true));
                drawable = DrawableCards(builder.Duel, player = builder.Duel.GetPlayer(playerNo));
            }

            var drawn = drawable.Take(count).ToList();
            if (drawn.Count > 0)
            {
                builder.Add(new DrawCard(playerNo, drawn, player.GetLibrary().Count - drawn.Count, isReplaced));
            }
        }

        private static List<int> DrawableCards(Duel duel, Player player)
        {
            return player.GetLibrary().GetCardList().Where(card => !duel.NotToDrawCardsList.Contains(card.Name)).Select(card => card.CardId).ToList();
        }

        /// <summary>
        /// Whether the event card may be used on the target: each of its event effects that takes a
        /// target needs a target slot and at least one target there.
        /// </summary>
        public static bool CheckEventCardUsable(Duel duel, PlayerNo playerNo, SlotEnum? targetSlotEnum, int cardId, List<TriggerData> triggerDatas)
        {
            foreach (var trigger in triggerDatas)
            {
                if (trigger.Trigger != TriggerType.EventCard || trigger.TargettingData == null || trigger.TargettingData.IsNontargetting)
                {
                    continue;
                }
                if (targetSlotEnum == null)
                {
                    return false;
                }
                var targets = Targetting.GetActionCardTargets(duel, cardId, playerNo, trigger, new UsedEventCardInfo(playerNo, cardId, targetSlotEnum));
                if (targets.Count == 0)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Turn begin

        /// <summary>
        /// Turn begin for the player: resource, flag and condition durations, per-turn character
        /// marks, slot effects, cosmic cubes. Every condition counts the turn; one whose Duration
        /// is reached goes (a Duration of 0 or none lasts).
        /// </summary>
        public static void AddTurnBeginExecutions(ExecutionBuilder builder, PlayerNo playerNo)
        {
            var duel = builder.Duel;
            var player = duel.GetPlayer(playerNo);

            builder.AddRange(CreateAddResourceExecutions(duel, playerNo, DuelConstant.ResourcePerTurn));

            foreach (var flag in player.GetFlags())
            {
                if (flag.Value <= 0) continue;
                if (flag.Value == 1) builder.Add(new UnsetPlayerFlag(playerNo, flag.Key));
                else builder.Add(new SetPlayerFlag(playerNo, flag.Key, flag.Value - 1));
            }

            foreach (var condition in player.GetConditions().ToList())
            {
                int elapsed = condition.ElapsedTurn + 1;
                builder.Add(new SetPlayerConditionElapsedTurn(playerNo, condition.ConditionId, elapsed));
                if (condition.Duration.GetValueOrDefault() > 0 && elapsed >= condition.Duration.Value)
                {
                    var current = builder.Duel.GetPlayer(playerNo).FindCondition(condition.ConditionId);
                    builder.AddRange(PlayerConditionFactory.CreateRemoveConditionExecution(builder.Duel, playerNo, current));
                }
            }

            foreach (var character in builder.Duel.Battlefield.GetCharacters(playerNo))
            {
                foreach (var flag in new[] { CharacterFlag.Moved, CharacterFlag.JustEntered })
                {
                    if (character.HasFlag(flag)) builder.Add(new SetCharacterFlag(character.CardId, flag, false));
                }
            }

            foreach (var slot in builder.Duel.Battlefield.GetCharacterSlots())
            {
                var character = slot.GetCharacter();
                foreach (var condition in character.GetConditionList().ToList())
                {
                    int elapsed = condition.ElapsedTurn + 1;
                    builder.Add(new SetConditionElapsedTurn(character.CardId, condition.ConditionId, elapsed));
                    if (condition.Duration.GetValueOrDefault() > 0 && elapsed >= condition.Duration.Value)
                    {
                        builder.AddRange(ConditionFactory.CreateRemoveConditionExecution(builder.Duel, character.CardId, condition));
                    }
                }
            }

            foreach (var slotEnum in builder.Duel.Battlefield.GetSlotEnumList().ToList())
            {
                foreach (var conditionId in builder.Duel.Battlefield.GetSlot(slotEnum).SlotConditions.Select(c => c.ConditionId).ToList())
                {
                    var condition = builder.Duel.Battlefield.GetSlot(slotEnum).FindConditionById(conditionId);
                    if (condition == null) continue;
                    int elapsed = condition.ElapsedTurn + 1;
                    builder.Add(new SetSlotConditionElapsedTurn(slotEnum, conditionId, elapsed));
                    condition = builder.Duel.Battlefield.GetSlot(slotEnum).FindConditionById(conditionId);
                    builder.AddRange(condition.ProcessEndTurnBeginPhase(builder.Duel, slotEnum));
                    condition = builder.Duel.Battlefield.GetSlot(slotEnum).FindConditionById(conditionId);
                    if (condition != null && condition.Duration.GetValueOrDefault() > 0 && elapsed >= condition.Duration.Value)
                    {
                        builder.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(builder.Duel, slotEnum, conditionId));
                    }
                }
            }

            foreach (var area in builder.Duel.Battlefield.GetAreaConditions().ToList())
            {
                int elapsed = area.ElapsedTurn + 1;
                builder.Add(new SetAreaConditionElapsedTurn(area.ConditionId, elapsed));
                if (area.Duration.GetValueOrDefault() > 0 && elapsed >= area.Duration.Value)
                {
                    builder.Add(new RemoveAreaCondition(area.ConditionId));
                }
            }

            if (!builder.Duel.HasFlag(DuelFlag.DisableDropResource))
            {
                int cubes = builder.Duel.TurnByCosmicFragmentTable.GetDropCount(builder.Duel.Turn);
                builder.AddRange(CreateDropCosmicCubeExecutions(builder.Duel, playerNo, cubes, false));
            }
        }

        #endregion
    }
}
