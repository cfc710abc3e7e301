/*
 * Turns the duel's state into lists of IExecution. ProcessTrigger checks, in a fixed order, for a
 * finished duel, knock outs, characters that just entered slots, pending enter effects, synergy
 * counts and used event cards, and returns the first batch it gets. ProcessEventCard,
 * ProcessCharacterTrigger and ProcessLeaderSkill look up a card's TriggerData list by name, keep
 * the entries of one trigger type, settle targets and pass each entry to ProcessTriggerAction.
 * Each result is wrapped in a TriggerExecution. ProcessTriggerAction maps the ActionType to
 * executions, using string parameters read through GetInt and RandomValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Fires card effects and settles what the state calls for. ProcessTrigger is run again and
    /// again after an action's executions until it returns nothing: each round settles one thing
    /// (the duel's end, knock outs, characters entering slots, enter effects, event cards), and the
    /// executions it returns clear what set it off.
    /// </summary>
    public static class TriggerProcessor
    {
        /// <summary>
        /// Each step returns as soon as it has added anything, so a later step runs only in a round
        /// where every earlier step found nothing to do. The caller has to run the returned
        /// executions before the next round, or the same step fires again.
        /// </summary>
        public static List<IExecution> ProcessTrigger(Duel duel)
        {
            // An ended duel yields an empty list, which ends the caller's loop.
            if (duel.IsDuelEnd)
            {
                return new List<IExecution>();
            }

            var builder = new ExecutionBuilder(duel);
            // A true result means end executions were added; nothing else is settled in that
            // round.
            if (AddDuelEndExecutions(builder))
            {
                return builder.Executions;
            }

            // Knock outs are checked after the duel end, so a round that ends the duel does not
            // also remove characters.
            DuelCalculator.AddKnockOutExecutions(builder);
            if (builder.Executions.Count > 0)
            {
                return builder.Executions;
            }

            foreach (var slot in builder.Duel.Battlefield.GetCharacterSlots())
            {
                var character = slot.GetCharacter();
                // Only characters flagged as having just entered a slot are handled here; the
                // others are skipped.
                if (!character.HasFlag(CharacterFlag.JustSlotEntered)) continue;
                // The flag is cleared in the same batch, so the next round does not handle this
                // entry again.
                builder.Add(new SetCharacterFlag(character.CardId, CharacterFlag.JustSlotEntered, false));
                // The ids are copied to a list before the loop, so the loop does not walk the
                // slot's live collection.
                foreach (var conditionId in slot.SlotConditions.Select(condition => condition.ConditionId).ToList())
                {
                    // The condition is looked up again by id on builder.Duel rather than taken
                    // from the enumerated slot. A condition no longer found there is skipped.
                    var condition = builder.Duel.Battlefield.GetSlot(slot.SlotEnum).FindConditionById(conditionId);
                    if (condition != null)
                    {
                        builder.AddRange(condition.ProcessCharacterEnterSlot(builder.Duel, slot.SlotEnum));
                    }
                }
            }
            // Slot-entry effects are settled in a round of their own, before any
            // enter-the-battlefield effects.
            if (builder.Executions.Count > 0)
            {
                return builder.Executions;
            }

            foreach (var slot in builder.Duel.Battlefield.GetCharacterSlots())
            {
                var character = slot.GetCharacter();
                // The same pattern as above, for the ProcessEtb flag: clear it, then fire the
                // character's EnterTheBattlefield triggers.
                if (!character.HasFlag(CharacterFlag.ProcessEtb)) continue;
                builder.Add(new SetCharacterFlag(character.CardId, CharacterFlag.ProcessEtb, false));
                // The character is found again by card id; if it is no longer on the battlefield,
                // only the flag is cleared.
                var current = builder.Duel.Battlefield.FindCharacter(character.CardId);
                if (current != null)
                {
                    // Passing null targets lets each trigger pick its own targets through its
                    // targetting data.
                    builder.AddRange(ProcessCharacterTrigger(builder.Duel, current, TriggerType.EnterTheBattlefield, null));
                }
            }
            if (builder.Executions.Count > 0)
            {
                return builder.Executions;
            }

            // Synergy counts are brought up to date only once no enter effects are pending.
            AddSynergyExecutions(builder);
            if (builder.Executions.Count > 0)
            {
                return builder.Executions;
            }

            // Only one used event card is settled per round. Peek reads the oldest entry, and the
            // DequeueUsedEventCardInfo execution removes it when the batch runs, so the next round
            // sees the following card.
            if (builder.Duel.UsedEventCardInfos.Count > 0)
            {
                var info = builder.Duel.UsedEventCardInfos.Peek();
                builder.Add(new DequeueUsedEventCardInfo());
                builder.AddRange(ProcessEventCard(builder.Duel, info));
            }
            return builder.Executions;
        }

        /// <summary>
        /// Keeps each player's count of characters per synergy team in step with the battlefield.
        /// </summary>
        private static void AddSynergyExecutions(ExecutionBuilder builder)
        {
            var duel = builder.Duel;
            if (duel.SynergyTable == null || duel.SynergyTable.SynergyDataTable == null)
            {
                return;
            }

            foreach (var player in duel.Players)
            {
                // counts holds the characters of each team on this player's side, and lastCard
                // holds the card id of the last such character met in the loop.
                var counts = new Dictionary<string, int>();
                var lastCard = new Dictionary<string, int>();
                foreach (var character in duel.Battlefield.GetCharacters(player.PlayerNo))
                {
                    // Characters whose name belongs to no synergy team are not counted.
                    var synergy = duel.SynergyTable.GetSynergyTeam(character.Name);
                    if (synergy == null) continue;
                    int count;
                    // TryGetValue leaves count at 0 for a team not yet seen, so the first
                    // character of a team stores 1.
                    counts.TryGetValue(synergy.Name, out count);
                    counts[synergy.Name] = count + 1;
                    lastCard[synergy.Name] = character.CardId;
                }

                // The keys of both dictionaries are joined. A team that was counted before but has
                // no characters now still gets an execution, with a count of 0.
                foreach (var team in counts.Keys.Union(player.SynergyCounts.Keys).ToList())
                {
                    int now, before;
                    counts.TryGetValue(team, out now);
                    player.SynergyCounts.TryGetValue(team, out before);
                    // Example: the player had {A: 2} and now has {A: 1, B: 1}. This gives
                    // SetSynergy for A with 1 and false, and for B with 1 and true. The last
                    // argument is true only when the count went up.
                    if (now != before)
                    {
                        int cardId;
                        // A team with no characters left has no entry in lastCard, so cardId stays
                        // 0.
                        lastCard.TryGetValue(team, out cardId);
                        builder.Add(new SetSynergy(player.PlayerNo, cardId, team, now, now > before));
                    }
                }
            }
        }

        /// <summary>
        /// Ends the duel when a leader has no HP left: the other side wins, or nobody when both
        /// leaders fell together. A leader that may not be defeated, or a duel that may not end,
        /// goes on.
        /// </summary>
        private static bool AddDuelEndExecutions(ExecutionBuilder builder)
        {
            var duel = builder.Duel;
            // While DisableEndDuel is set, no end is checked, even if a leader's HP is 0 or below.
            if (duel.HasFlag(DuelFlag.DisableEndDuel))
            {
                return false;
            }

            bool player1Down = IsDefeated(duel, PlayerNo.Player1);
            bool player2Down = IsDefeated(duel, PlayerNo.Player2);
            if (!player1Down && !player2Down)
            {
                return false;
            }

            // Both leaders down gives EndDuel with Neutral and no FinalBlow.
            if (player1Down && player2Down)
            {
                builder.Add(new EndDuel(PlayerNo.Neutral, false));
                return true;
            }

            // Example: Player1 at 0 HP and Player2 at 3 HP makes Player2 the winner. FinalBlow is
            // added before EndDuel.
            var winner = player1Down ? PlayerNo.Player2 : PlayerNo.Player1;
            builder.Add(new FinalBlow(winner));
            builder.Add(new EndDuel(winner, false));
            return true;
        }

        private static bool IsDefeated(Duel duel, PlayerNo playerNo)
        {
            var player = duel.GetPlayer(playerNo);
            // HP at or below 0 counts, so overkill damage still defeats. Either the player's
            // CanNotDefeat flag or the duel's DisableLeaderKO flag blocks the defeat.
            return player.HP <= 0 && !player.HasFlag(PlayerFlag.CanNotDefeat) && !duel.HasFlag(DuelFlag.DisableLeaderKO);
        }

        /// <summary>
        /// The event card's effects, each with the targets its targetting picks.
        /// </summary>
        public static List<IExecution> ProcessEventCard(Duel duel, UsedEventCardInfo info)
        {
            var card = duel.FindCardDesc(info.cardId);
            // An unknown card id gives null triggers. Because the check below is short-circuit,
            // card.IsSilenced is never read on a null card.
            var triggers = card == null ? null : duel.TriggerTable.GetTriggerDatas(card.Name);
            if (triggers == null || card.IsSilenced || !DuelCalculator.IsTriggerEnabled(duel, info.playerNo))
            {
                return new List<IExecution>();
            }

            var builder = new ExecutionBuilder(duel);
            // Only the card's EventCard entries fire here; entries of other trigger types on the
            // same card are ignored.
            foreach (var trigger in triggers.Where(trigger => trigger.Trigger == TriggerType.EventCard))
            {
                // An entry without targetting data gets an empty target list. Effects that read no
                // targets, such as draws or resource gains, still run on it.
                var targets = trigger.TargettingData == null
                    ? new List<TargetInfo>()
                    : Targetting.GetActionCardTargets(builder.Duel, info.cardId, info.playerNo, trigger, info);
                var executions = ProcessTriggerAction(builder.Duel, trigger, targets, info.playerNo, card.Name, card.CardId);
                // The effect's executions are nested inside the TriggerExecution rather than added
                // to the builder next to it.
                builder.Add(new TriggerExecution(card.CardId, card.Name, TriggerType.EventCard, trigger.Action, targets,
                    TriggerExecution.GetPositions(builder.Duel, card.CardId, targets), executions, info.playerNo, true));
            }
            return builder.Executions;
        }

        /// <summary>
        /// The character's effects of one trigger type, each with the given targets or, when none
        /// are given, the targets its targetting picks.
        /// </summary>
        public static List<IExecution> ProcessCharacterTrigger(Duel duel, Character character, TriggerType triggerType, List<TargetInfo> targets)
        {
            var triggers = duel.TriggerTable.GetTriggerDatas(character.Name);
            var card = duel.FindCardDesc(character.CardId);
            // A card description that cannot be found does not count as silenced. Only a found,
            // silenced card stops the triggers.
            if (triggers == null || !character.IsTriggerUsable() || (card != null && card.IsSilenced)
                || !DuelCalculator.IsTriggerEnabled(duel, character.Controller))
            {
                return new List<IExecution>();
            }

            var matching = triggers.Where(trigger => trigger.Trigger == triggerType).ToList();
            if (matching.Count == 0)
            {
                return new List<IExecution>();
            }

            var builder = new ExecutionBuilder(duel);
            // The slot is looked up once, before any trigger runs, so every TriggerExecution
            // records the slot the character stood in when the call began.
            var slot = duel.Battlefield.FindSlot(character.CardId);
            foreach (var trigger in matching)
            {
                // The character is found again on each pass, so a controller change made by an
                // earlier trigger applies to later ones. If the character has left the
                // battlefield, the passed-in object is used.
                var current = builder.Duel.Battlefield.FindCharacter(character.CardId) ?? character;
                // A non-null targets argument is used as it is for every matching trigger. Only a
                // null argument makes each trigger pick its own targets.
                var triggerTargets = targets ?? (trigger.TargettingData == null
                    ? new List<TargetInfo>()
                    : Targetting.GetTriggerTargets(builder.Duel, character.CardId, current.Controller, current, trigger));
                var executions = ProcessTriggerAction(builder.Duel, trigger, triggerTargets, current.Controller, character.Name, character.CardId);
                var positions = TriggerExecution.GetPositions(builder.Duel, character.CardId, triggerTargets);
                if (slot != null)
                {
                    // The character's own entry in positions is set to the slot found before the
                    // loop, replacing what GetPositions gave for it.
                    positions[character.CardId] = slot.SlotEnum;
                }
                builder.Add(new TriggerExecution(character.CardId, character.Name, triggerType, trigger.Action, triggerTargets, positions, executions,
                    current.Controller, true));
            }
            return builder.Executions;
        }

        /// <summary>
        /// The leader's skill, on the given targets, when the leader may use it.
        /// </summary>
        public static List<IExecution> ProcessLeaderSkill(Duel duel, PlayerNo playerNo, Leader leader, List<TargetInfo> targets)
        {
            var triggers = duel.TriggerTable.GetTriggerDatas(leader.Name);
            if (triggers == null || !leader.LeaderSkillUsable || !DuelCalculator.IsTriggerEnabled(duel, playerNo))
            {
                return new List<IExecution>();
            }

            var builder = new ExecutionBuilder(duel);
            foreach (var trigger in triggers.Where(trigger => trigger.Trigger == TriggerType.LeaderSkill))
            {
                // Without a leader skill parameter, the table's TriggerData is used unchanged.
                var skill = trigger;
                if (leader.LeaderSkillParameter != null)
                {
                    // The leader's parameters are copied in as the level-1 set.
                    // ProcessTriggerAction is called with sourceId -1 and so always reads level 1.
                    var parameters = new Dictionary<int, Dictionary<string, string>> { { 1, new Dictionary<string, string>(leader.LeaderSkillParameter) } };
                    skill = new TriggerData(trigger.Name, trigger.Trigger, trigger.TargettingData, trigger.Action, parameters);
                }
                // The leader has no card id, so -1 stands for it here and in the TriggerExecution.
                var executions = ProcessTriggerAction(builder.Duel, skill, targets, playerNo, leader.Name, -1);
                builder.Add(new TriggerExecution(-1, leader.Name, TriggerType.LeaderSkill, skill.Action, targets,
                    TriggerExecution.GetPositions(builder.Duel, -1, targets), executions, playerNo, true));
            }
            return builder.Executions;
        }

        /// <summary>
        /// What one effect does to its targets. sourceId is the card whose effect it is (-1 for a
        /// leader); its level picks the parameters.
        /// </summary>
        public static List<IExecution> ProcessTriggerAction(Duel duel, TriggerData trigger, List<TargetInfo> targets, PlayerNo playerNo,
            string cardName, int sourceId)
        {
            // A leader (negative id) or a card that cannot be found reads the level-1 parameters.
            var source = sourceId < 0 ? null : duel.FindCardDesc(sourceId);
            var parameters = trigger.GetParameters(source == null ? 1 : source.Level);
            var builder = new ExecutionBuilder(duel);
            // Targets without a character id, such as leaders or empty slots, are dropped for the
            // character-only actions below.
            var characterTargets = targets.Where(target => target.CharacterId.HasValue).ToList();

            switch (trigger.Action)
            {
                case ActionType.Damage:
                case ActionType.DamageNoKnockOut:
                case ActionType.RandomDamageEach:
                    foreach (var target in targets)
                    {
                        // RandomDamageEach rolls a new amount for each target. The other two
                        // actions use the fixed Damage parameter, or 0 when it is missing.
                        int damage = trigger.Action == ActionType.RandomDamageEach
                            ? RandomValue(builder.Duel, parameters, ParamType.RandomMinDamage, ParamType.RandomMaxDamage)
                            : GetInt(parameters, ParamType.Damage, 0);
                        AddDamage(builder, sourceId, target, damage, trigger.Action == ActionType.DamageNoKnockOut);
                    }
                    break;

                case ActionType.SplashDamage:
                    // The main target takes Damage. Each neighbouring slot holding a character not
                    // controlled by playerNo takes SplashDamage, unless IsCrossNeighborSlotEnum is
                    // true for that pair of slots. The caster's own characters are never splashed.
                    foreach (var target in characterTargets)
                    {
                        AddDamage(builder, sourceId, target, GetInt(parameters, ParamType.Damage, 0), false);
                        var slot = builder.Duel.Battlefield.GetSlot(target.SlotEnum.Value);
                        foreach (var near in builder.Duel.Battlefield.GetNearSlots(slot.SlotEnum).ToList())
                        {
                            var character = near.GetCharacter();
                            if (character != null && character.Controller != playerNo && !SlotEnumHelper.IsCrossNeighborSlotEnum(slot.SlotEnum, near.SlotEnum))
                            {
                                builder.AddRange(DuelCalculator.CreateDamageExecutions(builder.Duel, sourceId, character.CardId,
                                    GetInt(parameters, ParamType.SplashDamage, 0), true, AttackedType.Trigger));
                            }
                        }
                    }
                    break;

                case ActionType.KnockOut:
                    foreach (var target in characterTargets)
                    {
                        var character = builder.Duel.Battlefield.FindCharacter(target.CharacterId.Value);
                        // The knock out is done by setting HP to 0, with the negative of the
                        // current HP as the change.
                        if (character != null) builder.Add(new SetCharacterHp(character.CardId, 0, -character.GetHp()));
                    }
                    break;

                case ActionType.SetCharacterHpAction:
                    foreach (var target in characterTargets)
                    {
                        var character = builder.Duel.Battlefield.FindCharacter(target.CharacterId.Value);
                        // HpValue defaults to 1. Example: a character at 5 HP set to 1 gives
                        // SetCharacterHp(id, 1, -4).
                        int hp = GetInt(parameters, ParamType.HpValue, 1);
                        if (character != null) builder.Add(new SetCharacterHp(character.CardId, hp, hp - character.GetHp()));
                    }
                    break;

                case ActionType.EnhanceHp:
                case ActionType.EnhanceAttack:
                case ActionType.EnhanceAttackAndHp:
                case ActionType.ReduceAttack:
                case ActionType.ReduceAttackAndHp:
                    foreach (var target in characterTargets)
                    {
                        // Attack comes from AttackEnhance, falling back to Attack and then to 0.
                        // HP comes from HpEnhance, falling back to HpValue and then to 0.
                        int attack = GetInt(parameters, ParamType.AttackEnhance, GetInt(parameters, ParamType.Attack, 0));
                        int hp = GetInt(parameters, ParamType.HpEnhance, GetInt(parameters, ParamType.HpValue, 0));
                        // EnhanceAttackAndHp keeps both values as read. Example: ReduceAttackAndHp
                        // with AttackEnhance 2 and HpEnhance 3 gives attack -2 and hp -3.
                        switch (trigger.Action)
                        {
                            case ActionType.EnhanceHp: attack = 0; break;
                            case ActionType.EnhanceAttack: hp = 0; break;
                            case ActionType.ReduceAttack: attack = -attack; hp = 0; break;
                            case ActionType.ReduceAttackAndHp: attack = -attack; hp = -hp; break;
                        }
                        AddStatChange(builder, target.CharacterId.Value, attack, hp);
                    }
                    break;

                case ActionType.Condition:
                    foreach (var target in characterTargets)
                    {
                        int conditionId = builder.Duel.GetNextConditionId();
                        // The new condition id is registered before the condition that uses it is
                        // set.
                        builder.Add(new RegisterConditionId(conditionId));
                        // A Duration of 0, or no Duration at all, gives a null duration.
                        int? duration = GetInt(parameters, ParamType.Duration, 0);
                        var condition = new AttackEnhanceCondition(sourceId, conditionId, duration == 0 ? null : duration,
                            GetInt(parameters, ParamType.AttackEnhance, 0), false);
                        builder.AddRange(ConditionFactory.CreateSetConditionExecution(builder.Duel, target.CharacterId.Value, condition));
                    }
                    break;

                case ActionType.SlotCondition:
                    foreach (var target in targets.Where(target => target.SlotEnum.HasValue))
                    {
                        int conditionId = builder.Duel.GetNextConditionId();
                        var condition = SlotConditionFactory.Create(builder.Duel, sourceId, conditionId, parameters);
                        // The factory can return null. The condition id is then not registered and
                        // the target is skipped.
                        if (condition == null) continue;
                        builder.Add(new RegisterConditionId(conditionId));
                        builder.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(builder.Duel, target.SlotEnum.Value, condition));
                    }
                    break;

                case ActionType.PlayerCondition:
                    foreach (var target in targets)
                    {
                        int conditionId = builder.Duel.GetNextConditionId();
                        var condition = PlayerConditionFactory.Create(builder.Duel, sourceId, conditionId, target, parameters);
                        if (condition == null) continue;
                        builder.Add(new RegisterConditionId(conditionId));
                        builder.AddRange(PlayerConditionFactory.CreateSetConditionExecution(builder.Duel, target.PlayerNo, condition));
                    }
                    break;

                case ActionType.LockSlot:
                case ActionType.KnockOutAndLockSlot:
                    foreach (var target in targets.Where(target => target.SlotEnum.HasValue))
                    {
                        // For KnockOutAndLockSlot, a character on the slot is first set to 0 HP;
                        // the slot is locked either way.
                        if (trigger.Action == ActionType.KnockOutAndLockSlot && target.CharacterId.HasValue)
                        {
                            var character = builder.Duel.Battlefield.FindCharacter(target.CharacterId.Value);
                            if (character != null) builder.Add(new SetCharacterHp(character.CardId, 0, -character.GetHp()));
                        }
                        int conditionId = builder.Duel.GetNextConditionId();
                        builder.Add(new RegisterConditionId(conditionId));
                        // Duration defaults to 2 and is raised to at least 1, so a Duration of 0
                        // or a negative one locks for 1.
                        var condition = new LockSlotCondition(sourceId, conditionId, Math.Max(1, GetInt(parameters, ParamType.Duration, 2)));
                        builder.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(builder.Duel, target.SlotEnum.Value, condition));
                    }
                    break;

                case ActionType.UnlockSlot:
                    foreach (var target in targets.Where(target => target.SlotEnum.HasValue))
                    {
                        // Only the lock condition that GetSlotCondition returns is removed, so one
                        // lock per slot per call. A slot without a lock is left alone.
                        var condition = builder.Duel.Battlefield.GetSlot(target.SlotEnum.Value).GetSlotCondition<LockSlotCondition>();
                        if (condition != null)
                        {
                            builder.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(builder.Duel, target.SlotEnum.Value, condition.ConditionId));
                        }
                    }
                    break;

                case ActionType.DrawHandCard:
                    // Count defaults to 1 here and in the resource and cube actions below.
                    DuelCalculator.AddDrawExecutions(builder, playerNo, GetInt(parameters, ParamType.Count, 1), false);
                    break;

                case ActionType.AddPlayerResource:
                case ActionType.GetResource:
                    builder.AddRange(DuelCalculator.CreateAddResourceExecutions(builder.Duel, playerNo, GetInt(parameters, ParamType.Count, 1)));
                    break;

                case ActionType.AddPlayerResourceRandomCount:
                    builder.AddRange(DuelCalculator.CreateAddResourceExecutions(builder.Duel, playerNo,
                        RandomValue(builder.Duel, parameters, ParamType.RandomMinCount, ParamType.RandomMaxCount)));
                    break;

                case ActionType.IncreasePlayerMaxResource:
                    {
                        var player = builder.Duel.GetPlayer(playerNo);
                        // The new maximum is the player's current maximum plus Count, and it is
                        // set as an absolute value.
                        builder.Add(new SetPlayerMaxResourceCount(playerNo, player.MaxResourceCount + GetInt(parameters, ParamType.Count, 1)));
                    }
                    break;

                case ActionType.DropCosmicCube:
                    builder.AddRange(DuelCalculator.CreateDropCosmicCubeExecutions(builder.Duel, playerNo, GetInt(parameters, ParamType.Count, 1), false));
                    break;

                case ActionType.DestroyResource:
                    foreach (var target in targets.Where(target => target.SlotEnum.HasValue))
                    {
                        // A slot without a resource condition gives nothing. Otherwise the
                        // condition is removed, and a DropCosmicCube with the cube's shard count
                        // is added in the Destroyed state.
                        var cube = builder.Duel.Battlefield.GetSlot(target.SlotEnum.Value).GetResourceCondition();
                        if (cube != null)
                        {
                            builder.Add(new RemoveSlotCondition(target.SlotEnum.Value, cube.ConditionId));
                            builder.Add(new DropCosmicCube(target.SlotEnum.Value, cube.ShardCount, DropCosmicCube.CubeState.Destroyed, false));
                        }
                    }
                    break;

                case ActionType.RemoveHandCard:
                    // Only leader targets name a player whose hand is hit.
                    foreach (var target in targets.Where(target => target.TargetType == TargetInfo.Type.Leader))
                    {
                        // Sorting by a random key shuffles the hand. Take then keeps Count ids, or
                        // the whole hand if it is smaller. Example: 5 cards and Count 2 gives 2
                        // random ids. An empty hand adds nothing.
                        var hand = builder.Duel.GetPlayer(target.PlayerNo).GetHand().CardIdList.OrderBy(id => builder.Duel.Random.Next())
                            .Take(GetInt(parameters, ParamType.Count, 1)).ToList();
                        if (hand.Count > 0) builder.Add(new RemoveHandCard(target.PlayerNo, hand));
                    }
                    break;

                case ActionType.TokenRecruit:
                    {
                        string tokenName;
                        // A missing TokenName leaves tokenName null, and then no token is
                        // recruited.
                        parameters.TryGetValue(ParamType.TokenName.ToString(), out tokenName);
                        foreach (var target in targets.Where(target => target.SlotEnum.HasValue))
                        {
                            // The token is recruited at the source card's level, or at level 1 for
                            // a leader or an unknown card.
                            var recruit = new DuelActionRecruitCharacterScript(playerNo, target.SlotEnum.Value, tokenName, true, null, true,
                                source == null ? 1 : source.Level);
                            // A recruit that fails Validate on the current duel is skipped, and
                            // the remaining slots are still tried.
                            if (tokenName != null && recruit.Validate(builder.Duel))
                            {
                                builder.AddRange(recruit.Process(builder.Duel));
                            }
                        }
                    }
                    break;

                case ActionType.SwapController:
                    foreach (var target in characterTargets)
                    {
                        // Every character target is handed to the player whose effect this is.
                        builder.Add(new SetCharacterController(target.CharacterId.Value, playerNo, true));
                    }
                    break;

                default:
                    // Actions not handled here give no executions; the callers still add a
                    // TriggerExecution with that empty list.
                    break;
            }
            return builder.Executions;
        }

        private static void AddDamage(ExecutionBuilder builder, int sourceId, TargetInfo target, int damage, bool noKnockOut)
        {
            // A leader target is sent to leader damage whether or not it carries a character id.
            if (target.TargetType == TargetInfo.Type.Leader)
            {
                builder.AddRange(DuelCalculator.CreateLeaderDamageExecutions(builder.Duel, target.PlayerNo, damage));
                return;
            }
            if (!target.CharacterId.HasValue)
            {
                return;
            }
            var character = builder.Duel.Battlefield.FindCharacter(target.CharacterId.Value);
            // A character that is no longer on the battlefield takes no damage.
            if (character == null)
            {
                return;
            }
            if (noKnockOut)
            {
                // The damage is capped so the character keeps 1 HP. Example: 10 damage at 4 HP
                // becomes 3, and a character at 1 HP takes 0.
                damage = Math.Min(damage, character.GetHp() - 1);
            }
            builder.AddRange(DuelCalculator.CreateDamageExecutions(builder.Duel, sourceId, character.CardId, damage, true, AttackedType.Trigger));
        }

        private static void AddStatChange(ExecutionBuilder builder, int cardId, int attack, int hp)
        {
            var character = builder.Duel.Battlefield.FindCharacter(cardId);
            if (character == null)
            {
                return;
            }
            if (attack != 0)
            {
                // The new attack is floored at 0, but the change passed on is the raw amount.
                // Example: attack 1 with -2 gives SetCharacterAtk(id, 0, -2).
                builder.Add(new SetCharacterAtk(cardId, Math.Max(0, character.Attack + attack), attack));
            }
            if (hp > 0)
            {
                // A gain raises max HP and current HP by the same amount. A loss below lowers only
                // current HP.
                builder.Add(new SetCharacterMaxHp(cardId, character.MaxHP + hp, true));
                builder.Add(new SetCharacterHp(cardId, character.GetHp() + hp, hp));
            }
            else if (hp < 0)
            {
                builder.Add(new SetCharacterHp(cardId, character.GetHp() + hp, hp));
            }
            if (attack > 0 || hp > 0)
            {
                // Negative parts are clamped to 0. Example: attack -2 and hp 3 gives
                // EnhanceAttackAndHpExecution(id, 0, 3).
                builder.Add(new EnhanceAttackAndHpExecution(cardId, Math.Max(0, attack), Math.Max(0, hp)));
            }
        }

        private static int GetInt(Dictionary<string, string> parameters, ParamType type, int defaultValue)
        {
            string value;
            int result;
            // The key is the enum's name. A missing key or a value that is not an integer gives
            // the default. Example: "3" gives 3, and "abc" gives defaultValue.
            return parameters.TryGetValue(type.ToString(), out value) && int.TryParse(value, out result) ? result : defaultValue;
        }

        private static int RandomValue(Duel duel, Dictionary<string, string> parameters, ParamType min, ParamType max)
        {
            int low = GetInt(parameters, min, 0);
            // A missing or smaller max is raised to the min. Example: min 3 with no max gives high
            // 3, so the call is Next(3, 4).
            int high = Math.Max(low, GetInt(parameters, max, low));
            return duel.Random.Next(low, high + 1);
        }
    }
}
