/*
 * Defines conditions that sit on battlefield slots and react to slot events by returning lists of
 * IExecution instead of changing the duel directly. SlotCondition supplies empty default hooks for
 * being added, a character entering, the begin phase of turn end, removal, recovery and slot
 * damage, and each subclass overrides only the hooks it needs. Conditions that act every turn
 * queue SetSlotConditionProcessTurn with ElapsedTurn when added, and they act only while
 * ProcessTurn is set and lower than ElapsedTurn. Pickups such as SupplyBox, CosmicCubeCondition
 * and LootCondition queue RemoveSlotCondition for themselves once a character enters. Each Clone
 * calls its constructor again, and which turn counters it copies differs per class.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Action;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public abstract class SlotCondition : ICloneable
    {
        public readonly int ConditionId;

        public readonly int? Duration;

        public readonly int SourceId;

        public readonly ConditionType ConditionType;

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing. conditionType defaults to
        /// Normal, ProcessTurn starts null and ElapsedTurn starts at 0, so a new condition does no
        /// per-turn work until ProcessTurn is set.
        /// </summary>
        [JsonConstructor]
        protected SlotCondition(int sourceId, int conditionId, int? duration, ConditionType conditionType = ConditionType.Normal)
        {
            SourceId = sourceId;
            ConditionId = conditionId;
            Duration = duration;
            ProcessTurn = null;
            ElapsedTurn = 0; 
            this.ConditionType = conditionType;
        }

        /// <summary>
        /// Compared against ProcessTurn by the per-turn hooks; within these classes it is written
        /// only by constructors and Clone.
        /// </summary>
        public int ElapsedTurn { get; set; }

        /// <summary>
        /// While null, every per-turn hook below skips its work; otherwise a hook acts only when
        /// this is lower than ElapsedTurn.
        /// </summary>
        public int? ProcessTurn { get; set; }

        public virtual List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            return new List<IExecution>();
        }

        public virtual List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
        {
            return new List<IExecution>();
        }

        public virtual List<IExecution> ProcessEndTurnBeginPhase(Duel duel, SlotEnum slotEnum)
        {
            return new List<IExecution>();
        }

        public virtual List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
        {
            return new List<IExecution>();
        }

        public virtual List<IExecution> ProcessRecoverCondition(Duel duel, SlotEnum slotEnum)
        {
            return new List<IExecution>();
        }

        public virtual List<IExecution> ProcessSlotDamage(Duel duel, SlotEnum slotEnum)
        {
            return new List<IExecution>();
        }

        public abstract object Clone();
    }

    /// <summary>
    /// One-shot pickup with no duration. The first character found in the slot on entry gets either
    /// an HP increase or an attack enhancement of enhanceValue, and then the box removes itself.
    /// </summary>
    public class SupplyBox : SlotCondition
    {
        public enum BoxType
        {
            Heal,
            Attack,
        }

        private readonly int enhanceValue;

        /// <summary>
        /// Chosen by type in the constructor and left out of JSON; Clone rebuilds it by calling the
        /// constructor again.
        /// </summary>
        [JsonIgnore]
        private readonly Func<Duel, SlotEnum, Character, List<IExecution>> boxFunc;

        private readonly BoxType type;

        public SupplyBox(int sourceId, int conditionId, BoxType type, int enhanceValue)
            : base(sourceId, conditionId, null)
        {
            this.type = type;
            this.enhanceValue = enhanceValue;

            switch (type)
            {
                case BoxType.Heal:
                    boxFunc = (duel, slotEnum, character) =>
                    {
                        List<IExecution> list = new List<IExecution>();

                        // Order is trigger on the character, then HP increase by enhanceValue,
                        // then removal of the box, so it fires once.
                        list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, sourceId, conditionId,
                            character.CardId, ConditionStatus.Activate));
                        list.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, character.CardId, this.enhanceValue));
                        list.Add(new RemoveSlotCondition(slotEnum, ConditionId));

                        return list;
                    };
                    break;

                case BoxType.Attack:
                    boxFunc = (duel, slotEnum, character) =>
                    {
                        List<IExecution> list = new List<IExecution>();

                        list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, sourceId, conditionId,
                            character.CardId, ConditionStatus.Activate));

                        // The enhancement needs its own condition id, drawn from the duel and
                        // registered before the new condition is set on the character; it is built
                        // with null duration and false as given.
                        int newConditionId = duel.GetNextConditionId();
                        list.Add(new RegisterConditionId(newConditionId));

                        AttackEnhanceCondition condition = new AttackEnhanceCondition(sourceId, newConditionId, null,
                            enhanceValue, false);
                        list.AddRange(ConditionFactory.CreateSetConditionExecution(duel, character.CardId, condition));
                        list.Add(new RemoveSlotCondition(slotEnum, ConditionId));

                        return list;
                    };
                    break;
            }
        }

        public override List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
        {
            Slot slot = duel.Battlefield.GetSlot(slotEnum);
            Character character = slot.GetCharacter();
            // An empty slot yields no executions, and the box stays for the next entry.
            return character != null ? boxFunc(duel, slotEnum, character) : new List<IExecution>();
        }

        public override object Clone()
        {
            return new SupplyBox(SourceId, ConditionId, type, enhanceValue);
        }
    }

    /// <summary>
    /// Damages the character in the slot once per elapsed turn and shows SlotFloorEffect on the
    /// slot floor while present.
    /// </summary>
    public class DamageOverTimeSlotCondition : SlotCondition
    {
        public readonly int Damage;
        public readonly SlotFloorEffect SlotFloorEffect;

        public DamageOverTimeSlotCondition(int sourceId, int conditionId, int? duration, int damage,
           SlotFloorEffect slotFloorEffect)
            : base(sourceId, conditionId, duration)
        {
            Damage = damage;
            SlotFloorEffect = slotFloorEffect;
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId, slotEnum, ConditionStatus.Add));
            list.Add(new SetSlotEffectScript(new List<SlotEnum> {slotEnum}, SlotFloorEffect));
            // Passes the current ElapsedTurn so ProcessEndTurnBeginPhase has a recorded turn to
            // compare against.
            list.Add(new SetSlotConditionProcessTurn(slotEnum, ConditionId, ElapsedTurn));

            return list;
        }

        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            // With ProcessTurn 2 and ElapsedTurn 3 it acts and queues ProcessTurn 3; with both
            // equal it does nothing. The turn is consumed even when the slot is empty.
            if (ProcessTurn != null && ProcessTurn.Value < ElapsedTurn)
            {
                list.Add(new SetSlotConditionProcessTurn(slotEnum, ConditionId, ElapsedTurn));

                Slot slot = duel.Battlefield.GetSlot(slotEnum);
                if (slot.GetCharacter() != null)
                {
                    Character character = slot.GetCharacter();
                    int targetCardId = character.CardId;
                    list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId,
                        character.CardId, ConditionStatus.Add));
                    list.Add(new PlayCharacterHitEffect(new List<TargetInfo>()
                    {
                        new TargetInfo(character.Controller, slotEnum, targetCardId, character.Name)
                    }));
                    // Damage is queued after the trigger and the hit effect, with true and
                    // AttackedType.SlotDamage passed to DuelCalculator.
                    list.AddRange(DuelCalculator.CreateDamageExecutions(
                        duel, SourceId, targetCardId, Damage, true, AttackedType.SlotDamage));
                }
            }

            return list;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            Slot slot = duel.Battlefield.GetSlot(slotEnum);
            bool hasSlotFloorEffect = false;
            // Only other DamageOverTimeSlotCondition instances on the slot count, told apart by
            // ConditionId. While one remains, both the Remove trigger and the floor reset are left
            // out.
            slot.ForeachSlotCondition(slotCondition =>
            {
                if (slotCondition is DamageOverTimeSlotCondition && slotCondition.ConditionId != ConditionId)
                {
                    hasSlotFloorEffect = true;
                }
            });

            if (!hasSlotFloorEffect)
            {
                list.Add(ConditionFactory.CreateConditionTriggerExecution(
                    duel, SourceId, ConditionId, slotEnum, ConditionStatus.Remove));
                list.Add(new SetSlotEffectScript(new List<SlotEnum>()
                    { slotEnum }, SlotFloorEffect.Normal));
            }

            return list;
        }

        public override object Clone()
        {
            // Copies ProcessTurn and ElapsedTurn so the copy keeps the same place in its per-turn
            // cycle.
            DamageOverTimeSlotCondition condition = new DamageOverTimeSlotCondition(SourceId, ConditionId, Duration, Damage, SlotFloorEffect);
            condition.ProcessTurn = ProcessTurn;
            condition.ElapsedTurn = ElapsedTurn;
            return condition;
        }
    }

    /// <summary>
    /// Overrides no hook, so every hook returns the base empty list.
    /// </summary>
    public class SlotShieldCondition : SlotCondition
    {
        public SlotShieldCondition(int sourceId, int conditionId, int? duration)
            : base(sourceId, conditionId, duration)
        {
        }

        public override object Clone()
        {
            // Copies ElapsedTurn but not ProcessTurn, which this class never uses.
            return new SlotShieldCondition(SourceId, ConditionId, Duration) { ElapsedTurn = ElapsedTurn };
        }
    }

    /// <summary>
    /// Heals the character in the slot by Heal once per elapsed turn, using the same ProcessTurn
    /// check as the damage condition.
    /// </summary>
    public class HealOverTimeSlotCondition : SlotCondition
    {
        public readonly int Heal;

        public HealOverTimeSlotCondition(int sourceId, int conditionId, int? duration, int heal)
            : base(sourceId, conditionId, duration)
        {
            Heal = heal;
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId,
                ConditionId, slotEnum, ConditionStatus.Add));
            list.Add(new SetSlotConditionProcessTurn(slotEnum, ConditionId, ElapsedTurn));

            return list;
        }

        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            if (ProcessTurn != null && ProcessTurn.Value < ElapsedTurn)
            {
                list.Add(new SetSlotConditionProcessTurn(slotEnum, ConditionId, ElapsedTurn));

                Slot slot = duel.Battlefield.GetSlot(slotEnum);

                Character character = slot.GetCharacter();
                // Heals only when a character is present with HP of 0 or more, but the turn is
                // consumed either way. With Heal 5, it queues one HP increase of 5 per elapsed
                // turn.
                if (character != null && character.GetHp() >= 0)
                {
                    int targetCardId = slot.GetCharacter().CardId;
                    list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId,
                        ConditionId, targetCardId, ConditionStatus.Add));
                    list.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, targetCardId, Heal));
                }
            }

            return list;
        }

        public override object Clone()
        {
            HealOverTimeSlotCondition condition = new HealOverTimeSlotCondition(SourceId, ConditionId, Duration, Heal);
            condition.ProcessTurn = ProcessTurn;
            condition.ElapsedTurn = ElapsedTurn;
            return condition;
        }
    }

    /// <summary>
    /// Counts down on the slot. When the count reaches zero on playerNo's turn, it recruits card
    /// into the slot with option.
    /// </summary>
    public class NoticeSlotCondition : SlotCondition
    {
        private readonly CardDesc card;
        private readonly RecruitOption option;
        private readonly int noticeValue;
        private readonly PlayerNo playerNo;

        public NoticeSlotCondition(int sourceId, int conditionId, int noticeValue_, CardDesc card_,
            RecruitOption option_, PlayerNo playerNo_) : base(sourceId, conditionId, null)
        {
            card = card_;
            option = option_;
            noticeValue = noticeValue_;
            playerNo = playerNo_;
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId, slotEnum,
                ConditionStatus.Add));
            list.Add(new SetSlotConditionProcessTurn(slotEnum, ConditionId, ElapsedTurn));

            return list;
        }

        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            if (ProcessTurn != null && ProcessTurn.Value < ElapsedTurn)
            {
                // Queued before the early return below, so the turn is consumed even when the
                // countdown is skipped.
                list.Add(new SetSlotConditionProcessTurn(slotEnum, ConditionId, ElapsedTurn));

                //WaveSetup 바로 전에 ProcessEndTurnBeginPhase가 호출되면 이벤트 설계자가 조건을 추가한 턴+1 차이가 날 수 있다.
                //Wave의 첫 시작이면 넘긴다.
                if (duel.Wave != null && duel.Wave.No == WaveNo._0 && ElapsedTurn == 0 && duel.WaveTurn == 0)
                {
                    return list;
                }

                // The count is updated only on playerNo's own turn.
                if (duel.TurnSide == playerNo)
                {
                    // Integer division halves ElapsedTurn. With noticeValue 3, ElapsedTurn 4 or 5
                    // gives turn 2 and a count of 1, and ElapsedTurn 6 gives 0.
                    int turn = ElapsedTurn / 2;

                    int noticeCount = noticeValue - turn;

                    list.Add(new UpdateNoticeCount(playerNo, slotEnum, ConditionId, noticeCount, null, null));

                    // UpdateNoticeCount is queued first with the final count. At 0 or below, the
                    // recruit action then runs at once and its executions are appended.
                    if (noticeCount <= 0)
                    {
                        DuelActionRecruitCharacterScript action = new DuelActionRecruitCharacterScript(playerNo,
                            slotEnum, card.Name, true, option, false, 1);
                        list.AddRange(action.Process(duel));
                    }
                }
            }

            return list;
        }

        public override object Clone()
        {
            NoticeSlotCondition condition = new NoticeSlotCondition(SourceId, ConditionId, noticeValue, card, option, playerNo);
            condition.ElapsedTurn = ElapsedTurn;
            condition.ProcessTurn = ProcessTurn;
            return condition;
        }
    }

    /// <summary>
    /// Locks the slot and bars moving into it, with duration as a required int.
    /// </summary>
    public class LockSlotCondition : SlotCondition
    {
        /// <summary>
        /// Non-nullable copy of the duration, so Clone can call this constructor, which takes an
        /// int.
        /// </summary>
        private readonly int duration;

        public LockSlotCondition(int sourceId, int conditionId, int duration) : base(sourceId, conditionId, duration)
        {
            this.duration = duration;
        }
        
        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId, slotEnum,
                ConditionStatus.Add));
            list.Add(new SetSlotFlag(slotEnum, SlotFlag.LockedSlot, true));
            list.Add(new SetSlotFlag(slotEnum, SlotFlag.DisableMoveTo, true));
            list.Add(new UpdateSlotLock(slotEnum, ConditionId, true));

            return list;
        }

        /// <summary>
        /// Undoes all three changes made by ProcessAddCondition and queues a Remove trigger.
        /// </summary>
        public override List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId, slotEnum,
                ConditionStatus.Remove));
            list.Add(new SetSlotFlag(slotEnum, SlotFlag.LockedSlot, false));
            list.Add(new SetSlotFlag(slotEnum, SlotFlag.DisableMoveTo, false));
            list.Add(new UpdateSlotLock(slotEnum, ConditionId, false));

            return list;
        }

        /// <summary>
        /// Recovery re-sends only UpdateSlotLock; the LockedSlot and DisableMoveTo flags are not
        /// set again here.
        /// </summary>
        public override List<IExecution> ProcessRecoverCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            list.Add(new UpdateSlotLock(slotEnum, ConditionId, true));

            return list;
        }

        public override object Clone()
        {
            // ProcessTurn is not copied; this class never uses it.
            LockSlotCondition condition = new LockSlotCondition(SourceId, ConditionId, duration);
            condition.ElapsedTurn = ElapsedTurn;
            return condition;
        }
    }

    /// <summary>
    /// Drops ShardCount resource shards on the slot. A character entering picks them up for its
    /// controller and consumes the cube.
    /// </summary>
    public class CosmicCubeCondition : SlotCondition
    {
        public CosmicCubeCondition(int sourceId, int conditionId, int shardCount, bool createImmediately = false, DropCosmicCube.CubeState dropState = DropCosmicCube.CubeState.Dropped)
            : base(sourceId, conditionId, null)
        {
            ShardCount = shardCount;
            CreateImmediately = createImmediately;
            DropState = dropState;
        }
        
        /// <summary>
        /// JsonProperty makes these settable properties part of the serialized form.
        /// </summary>
        [JsonProperty]
        public int ShardCount { get; set; }

        [JsonProperty]
        public bool CreateImmediately { get; set; }

        [JsonProperty]
        public DropCosmicCube.CubeState DropState { get; set; }

        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId, slotEnum,
                ConditionStatus.Add));
            list.Add(new DropCosmicCube(slotEnum, ShardCount, DropState, CreateImmediately));

            return list;
        }

        public override List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            Slot slot = duel.Battlefield.GetSlot(slotEnum);

            Character character = slot.GetCharacter();
            if (character != null)
            {
                PlayerNo pno = character.Controller;

                Player player = duel.GetPlayer(pno);

                // Adds ShardCount capped at MaxResourceCount, but only when below the cap.
                // Resource 4, max 6 and 3 shards give min(7, 6) = 6, and at 6 of 6 the count stays
                // 6.
                int resourceCount = player.ResourceCount < player.MaxResourceCount
                    ? Math.Min(player.ResourceCount + ShardCount, player.MaxResourceCount)
                    : player.ResourceCount;

                // The flag is computed with both remaining-attack options true and goes to
                // SetPlayerResourceCount, together with the slot number cast to int.
                bool isAttackingTargetCharacter = DuelCalculator.IsBattleLineAttackContainsTargetCharacter(duel, pno,
                    character.CardId, remainingForceAttack: true, remainingNormalAttack: true);

                list.Add(new SetPlayerResourceCount(pno, resourceCount, ShardCount, (int) slotEnum,
                    isAttackingTargetCharacter));
                list.Add(new RemoveSlotCondition(slotEnum, ConditionId));
                // The same cube drop execution as on add, now with state Consumed and no immediate
                // creation.
                list.Add(new DropCosmicCube(slotEnum, ShardCount, DropCosmicCube.CubeState.Consumed, false));
            }

            return list;
        }

        public override object Clone()
        {
            // The copy always gets CreateImmediately false and DropState Dropped, whatever this
            // instance holds.
            CosmicCubeCondition condition = new CosmicCubeCondition(SourceId, ConditionId, ShardCount, false, DropCosmicCube.CubeState.Dropped);
            return condition;
        }
    }

    /// <summary>
    /// Drops loot on the slot for the controller of SourceId; the first character to enter claims
    /// it for its own controller.
    /// </summary>
    public class LootCondition : SlotCondition
    {
        public LootCondition(int sourceId, int conditionId, string lootId, int itemCount)
            : base(sourceId, conditionId, null)
        {
            LootId = lootId;
            ItemCount = itemCount;
        }

        [JsonProperty]
        public string LootId { get; private set; }

        [JsonProperty]
        public int ItemCount { get; private set; }

        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId, slotEnum,
                ConditionStatus.Add));
            // The dropping player is found from the source card through duel.GetController.
            list.Add(new DropLoot(duel.GetController(SourceId), slotEnum, LootId, ItemCount));

            return list;
        }

        public override List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            Slot slot = duel.Battlefield.GetSlot(slotEnum);

            Character character = slot.GetCharacter();
            if (character != null)
            {
                list.Add(new RemoveSlotCondition(slotEnum, ConditionId));
                // Removal is queued before ConsumeLoot, and the consuming player is the entering
                // character's controller, who may differ from the dropper.
                list.Add(new ConsumeLoot(character.Controller, slotEnum, LootId, ItemCount));
            }

            return list;
        }

        public override List<IExecution> ProcessRecoverCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            // Recovery queues only RecoverLoot with the same loot id and item count.
            list.Add(new RecoverLoot(slotEnum, LootId, ItemCount));

            return list;
        }

        public override object Clone()
        {
            return new LootCondition(SourceId, ConditionId, LootId, ItemCount);
        }
    }

    /// <summary>
    /// Shows SlotFloorEffect on the slot while present, and unlike DamageOverTimeSlotCondition it
    /// queues no trigger on add or remove.
    /// </summary>
    public class SlotEffectCondition : SlotCondition
    {
        public SlotEffectCondition(int sourceId, int conditionId, int? duration, SlotFloorEffect slotFloorEffect) : base(sourceId, conditionId, duration)
        {
            SlotFloorEffect = slotFloorEffect;
        }

        public readonly SlotFloorEffect SlotFloorEffect;

        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();
            list.Add(new SetSlotEffectScript(new List<SlotEnum>() { slotEnum }, SlotFloorEffect));
            return list;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
        {
            List<IExecution> list = new List<IExecution>();

            Slot slot = duel.Battlefield.GetSlot(slotEnum);
            bool hasSlotFloorEffect = false;
            // Both other SlotEffectCondition and other DamageOverTimeSlotCondition instances keep
            // the floor effect. Only when neither remains is the floor reset to Normal.
            slot.ForeachSlotCondition(slotCondition =>
            {
                if (slotCondition is DamageOverTimeSlotCondition && slotCondition.ConditionId != ConditionId)
                {
                    hasSlotFloorEffect = true;
                }

                if (slotCondition is SlotEffectCondition && slotCondition.ConditionId != ConditionId)
                {
                    hasSlotFloorEffect = true;
                }
            });

            if (!hasSlotFloorEffect)
            {
                list.Add(new SetSlotEffectScript(new List<SlotEnum>()
                    { slotEnum }, SlotFloorEffect.Normal));
            }

            return list;
        }

        public override object Clone()
        {
            // Copies ElapsedTurn but not ProcessTurn, which this class never sets.
            SlotEffectCondition condition = new SlotEffectCondition(SourceId,ConditionId, Duration, SlotFloorEffect);
            condition.ElapsedTurn = ElapsedTurn;
            return condition;
        }
    }
}
