/*
 * Executions that change slots and area conditions on the battlefield of a Duel. Each one stores
 * its arguments in readonly fields when it is built; those that override Execute apply them to the
 * duel they are handed. Slot executions reach their slot through
 * duel.Battlefield.GetSlot(SlotEnum) and change its flags, conditions, cube shard count or
 * character. Area executions change the battlefield's list of area conditions. Adding a slot
 * condition or an area condition also raises duel.ConditionId, so both kinds share one counter,
 * and the stored condition is passed on as the result of Clone rather than as the stored object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Duel.AI;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// Turns one flag on or off for a single slot; turning it on twice still leaves a single entry.
    /// </summary>
    public class SetSlotFlag : ExecutionBase
    {
        public readonly SlotEnum SlotEnum;
        public readonly SlotFlag Flag;
        public readonly bool Value;

        public SetSlotFlag(SlotEnum slotEnum, SlotFlag flag, bool value)
        {
            SlotEnum = slotEnum;
            Flag = flag;
            Value = value;
        }

        public override void Execute(Duel duel)
        {
            var flags = duel.Battlefield.GetSlot(SlotEnum).Flags;
            if (Value)
            {
                // Adding only after Contains fails means this class never puts a second copy of
                // the flag in the collection, so the single Remove in the other branch is enough
                // to clear what it added.
                if (!flags.Contains(Flag)) flags.Add(Flag);
            }
            else
            {
                // Clearing a flag the slot does not have leaves the collection as it was.
                flags.Remove(Flag);
            }
        }
    }

    /// <summary>
    /// Sets one flag value on a list of slots by running a fresh SetSlotFlag per slot, so each slot
    /// follows that class's rules.
    /// </summary>
    public class SetSlotFlagScript : ExecutionBase
    {
        public readonly List<SlotEnum> SlotEnumList;
        public readonly SlotFlag Flag;
        public readonly bool Value;

        public SetSlotFlagScript(List<SlotEnum> slotEnumList, SlotFlag flag, bool value)
        {
            SlotEnumList = slotEnumList;
            Flag = flag;
            Value = value;
        }

        public override void Execute(Duel duel)
        {
            // Slots are handled in list order. An empty list changes nothing, a slot listed twice
            // ends as if listed once, and a null list throws when the foreach starts.
            foreach (var slotEnum in SlotEnumList)
            {
                new SetSlotFlag(slotEnum, Flag, Value).Execute(duel);
            }
        }
    }

    /// <summary>
    /// Shows a floor effect on slots; the effect itself is the slot condition behind it.
    /// </summary>
    public class SetSlotEffectScript : ExecutionBase
    {
        public readonly List<SlotEnum> SlotEnums;
        public readonly SlotFloorEffect SlotFloorEffect;

        public SetSlotEffectScript(List<SlotEnum> slotEnums, SlotFloorEffect slotFloorEffect)
        {
            SlotEnums = slotEnums;
            SlotFloorEffect = slotFloorEffect;
        }
    }

    /// <summary>
    /// Places a condition on one slot and keeps duel.ConditionId from falling below that
    /// condition's id.
    /// </summary>
    public class SetSlotCondition : ExecutionBase
    {
        public readonly SlotEnum SlotEnum;
        public readonly SlotCondition SlotCondition;

        public SetSlotCondition(SlotEnum slotEnum, SlotCondition slotCondition)
        {
            SlotEnum = slotEnum;
            SlotCondition = slotCondition;
        }

        public override void Execute(Duel duel)
        {
            // The slot receives the result of Clone, not the stored SlotCondition, while the id
            // read on the next line comes from the stored one.
            duel.Battlefield.GetSlot(SlotEnum).SetSlotCondition((SlotCondition)SlotCondition.Clone());
            // Math.Max means the counter only rises here: at 7, a condition with id 12 sets it to
            // 12, while one with id 5 leaves it at 7.
            duel.ConditionId = Math.Max(duel.ConditionId, SlotCondition.ConditionId);
        }
    }

    public class RemoveSlotCondition : ExecutionBase
    {
        public readonly SlotEnum SlotEnum;
        public readonly int ConditionId;

        public RemoveSlotCondition(SlotEnum slotEnum, int conditionId)
        {
            SlotEnum = slotEnum;
            ConditionId = conditionId;
        }

        public override void Execute(Duel duel)
        {
            duel.Battlefield.GetSlot(SlotEnum).RemoveSlotCondition(ConditionId);
        }
    }

    /// <summary>
    /// Changes the ProcessTurn of one condition, found by id, on one slot.
    /// </summary>
    public class SetSlotConditionProcessTurn : ExecutionBase
    {
        public readonly SlotEnum SlotEnum;
        public readonly int ConditionId;
        public readonly int ProcessTurn;

        public SetSlotConditionProcessTurn(SlotEnum slotEnum, int conditionId, int processTurn)
        {
            SlotEnum = slotEnum;
            ConditionId = conditionId;
            ProcessTurn = processTurn;
        }

        public override void Execute(Duel duel)
        {
            var condition = duel.Battlefield.GetSlot(SlotEnum).FindConditionById(ConditionId);
            // An id the slot does not hold, for example a condition already removed, is skipped
            // instead of throwing.
            if (condition != null) condition.ProcessTurn = ProcessTurn;
        }
    }

    /// <summary>
    /// Passes the id and the new turn count to the slot, which does its own lookup.
    /// </summary>
    public class SetSlotConditionElapsedTurn : ExecutionBase
    {
        public readonly SlotEnum SlotEnum;
        public readonly int ConditionId;
        public readonly int ElapsedTurn;

        public SetSlotConditionElapsedTurn(SlotEnum slotEnum, int conditionId, int elapsedTurn)
        {
            SlotEnum = slotEnum;
            ConditionId = conditionId;
            ElapsedTurn = elapsedTurn;
        }

        public override void Execute(Duel duel)
        {
            duel.Battlefield.GetSlot(SlotEnum).SetConditionElapsedTurn(ConditionId, ElapsedTurn);
        }
    }

    /// <summary>
    /// Shows a cosmic cube falling on (Dropped) or being taken from (Consumed) a slot. The cube
    /// itself is the slot's CosmicCubeCondition.
    /// </summary>
    public class DropCosmicCube : ExecutionBase
    {
        public enum CubeState
        {
            Dropped,
            Consumed,
            Destroyed,
        }

        public readonly SlotEnum SlotEnum;
        public readonly int ShardCount;
        public readonly CubeState State;
        public readonly bool CreateImmediately;

        public DropCosmicCube(SlotEnum slotEnum, int shardCount, CubeState state, bool createImmediately)
        {
            SlotEnum = slotEnum;
            ShardCount = shardCount;
            State = state;
            CreateImmediately = createImmediately;
        }
    }

    /// <summary>
    /// Overwrites the shard count of the cube condition on one slot.
    /// </summary>
    public class SetCosmicCubeConditionCount : ExecutionBase
    {
        public readonly SlotEnum SlotEnum;
        public readonly int Count;
        public readonly bool IsPresentation;

        public SetCosmicCubeConditionCount(SlotEnum slotEnum, int count, bool isPresentation)
        {
            SlotEnum = slotEnum;
            Count = count;
            IsPresentation = isPresentation;
        }

        public override void Execute(Duel duel)
        {
            var cube = duel.Battlefield.GetSlot(SlotEnum).GetResourceCondition();
            // When GetResourceCondition returns null nothing happens, so this never creates a
            // cube; it only sets Count on one that is already there.
            if (cube != null) cube.ShardCount = Count;
        }
    }

    public class DropLoot : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly SlotEnum SlotEnum;
        public readonly string LootId;
        public readonly int ItemCount;

        public DropLoot(PlayerNo playerNo, SlotEnum slotEnum, string lootId, int itemCount)
        {
            PlayerNo = playerNo;
            SlotEnum = slotEnum;
            LootId = lootId;
            ItemCount = itemCount;
        }
    }

    public class ConsumeLoot : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly SlotEnum SlotEnum;
        public readonly string LootId;
        public readonly int ItemCount;

        public ConsumeLoot(PlayerNo playerNo, SlotEnum slotEnum, string lootId, int itemCount)
        {
            PlayerNo = playerNo;
            SlotEnum = slotEnum;
            LootId = lootId;
            ItemCount = itemCount;
        }

        public override void Execute(Duel duel)
        {
            // Consuming loot adds ItemCount to the player's AcquireLoot objective record; this
            // Execute does not touch the slot itself.
            duel.GetPlayer(PlayerNo).Records.Add(ObjectiveType.AcquireLoot, ItemCount);
        }
    }

    public class RecoverLoot : ExecutionBase
    {
        public readonly SlotEnum SlotEnum;
        public readonly string LootId;
        public readonly int ItemCount;

        public RecoverLoot(SlotEnum slotEnum, string lootId, int itemCount)
        {
            SlotEnum = slotEnum;
            LootId = lootId;
            ItemCount = itemCount;
        }
    }

    public class UpdateSlotLock : ExecutionBase
    {
        public readonly SlotEnum SlotEnum;
        public readonly int ConditionId;
        public readonly bool IsLocked;

        public UpdateSlotLock(SlotEnum slotEnum, int conditionId, bool isLocked)
        {
            SlotEnum = slotEnum;
            ConditionId = conditionId;
            IsLocked = isLocked;
        }
    }

    /// <summary>
    /// Shows the countdown of a card waiting to enter a slot.
    /// </summary>
    public class UpdateNoticeCount : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly SlotEnum SlotEnum;
        public readonly int ConditionId;
        public readonly int NoticeCount;
        public readonly CardDesc Card;
        public readonly RecruitOption Option;

        public UpdateNoticeCount(PlayerNo playerNo, SlotEnum slotEnum, int conditionId, int noticeCount, CardDesc card, RecruitOption option)
        {
            PlayerNo = playerNo;
            SlotEnum = slotEnum;
            ConditionId = conditionId;
            NoticeCount = noticeCount;
            Card = card;
            Option = option;
        }
    }

    /// <summary>
    /// Adds no members; only its type tells it apart from UpdateNoticeCount, whose fields it fills
    /// through the base constructor.
    /// </summary>
    public class UpdateRecruitNoticeCount : UpdateNoticeCount
    {
        public UpdateRecruitNoticeCount(PlayerNo playerNo, SlotEnum slotEnum, int conditionId, int noticeCount, CardDesc card, RecruitOption option)
            : base(playerNo, slotEnum, conditionId, noticeCount, card, option)
        {
        }
    }

    public class SetRecruitOption : ExecutionBase
    {
        public readonly SlotEnum SlotEnum;
        public readonly RecruitOption Option;
        public readonly bool IsCharacter;

        public SetRecruitOption(SlotEnum slotEnum, RecruitOption option, bool isCharacter)
        {
            SlotEnum = slotEnum;
            Option = option;
            IsCharacter = isCharacter;
        }
    }

    /// <summary>
    /// Adds one area condition to the battlefield, raising the shared condition counter as
    /// SetSlotCondition does.
    /// </summary>
    public class SetAreaCondition : ExecutionBase
    {
        public readonly AreaCondition Condition;

        public SetAreaCondition(AreaCondition condition)
        {
            Condition = condition;
        }

        public override void Execute(Duel duel)
        {
            // As with slot conditions, the battlefield gets the result of Clone, not the object
            // stored here.
            duel.Battlefield.AddAreaCondition((AreaCondition)Condition.Clone());
            // The same duel.ConditionId is raised for slot and area conditions: after a slot
            // condition with id 9, an area condition with id 4 leaves it at 9.
            duel.ConditionId = Math.Max(duel.ConditionId, Condition.ConditionId);
        }
    }

    public class RemoveAreaCondition : ExecutionBase
    {
        public readonly int ConditionId;

        public RemoveAreaCondition(int conditionId)
        {
            ConditionId = conditionId;
        }

        public override void Execute(Duel duel)
        {
            duel.Battlefield.RemoveAreaCondition(ConditionId);
        }
    }

    public class SetAreaConditionElapsedTurn : ExecutionBase
    {
        public readonly int ConditionId;
        public readonly int ElapsedTurn;

        public SetAreaConditionElapsedTurn(int conditionId, int elapsedTurn)
        {
            ConditionId = conditionId;
            ElapsedTurn = elapsedTurn;
        }

        public override void Execute(Duel duel)
        {
            // Every area condition with the matching id is updated, not only the first, unlike the
            // slot version that finds one by id; with no match nothing changes.
            foreach (var condition in duel.Battlefield.GetAreaConditions())
            {
                if (condition.ConditionId == ConditionId) condition.ElapsedTurn = ElapsedTurn;
            }
        }
    }

    public class SetAreaConditionEffectCharacter : ExecutionBase
    {
        public readonly int ConditionId;
        public readonly int CardId;
        public readonly bool IsAdd;

        public SetAreaConditionEffectCharacter(int conditionId, int cardId, bool isAdd)
        {
            ConditionId = conditionId;
            CardId = cardId;
            IsAdd = isAdd;
        }
    }

    /// <summary>
    /// Clears the battlefield: every character leaves for its owner's used zone.
    /// </summary>
    public class SweepBattlefield : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly Dictionary<SlotEnum, int> SlotResourcePair;

        public SweepBattlefield(PlayerNo playerNo, Dictionary<SlotEnum, int> slotResourcePair)
        {
            PlayerNo = playerNo;
            SlotResourcePair = slotResourcePair;
        }

        public override void Execute(Duel duel)
        {
            foreach (var slot in duel.Battlefield.GetCharacterSlots())
            {
                var character = slot.GetCharacter();
                // The slot is emptied before the card lookup, so a character whose card
                // FindCardDesc cannot find still leaves the battlefield, just without going to any
                // zone.
                slot.RemoveCharacter();
                var card = duel.FindCardDesc(character.CardId);
                if (card != null)
                {
                    // Control returns to the owner before the move, so a character held by the
                    // other player goes to its owner's used zone and Controller equals Owner
                    // again.
                    card.Controller = card.Owner;
                    CardZoneRule.PutToUsedZone(duel, duel.GetPlayer(card.Owner), card.CardId);
                }
            }
        }
    }

    public class FireColumnSlots : ExecutionBase
    {
        public readonly int Column;
        public readonly bool Reverse;

        public FireColumnSlots(int column, bool reverse)
        {
            Column = column;
            Reverse = reverse;
        }
    }
}
