/*
 * Keeps the 4-by-3 duel board as a map from slot enum to Slot, together with the area conditions
 * in force on it, and answers queries over that map. Callers can find characters by card id, walk
 * slots or characters in ascending slot order, list neighbours, and get the three-slot runs
 * through a slot. The runs are built once, statically, from the grid constants. Json.NET writes
 * the private fields and reads them back through the constructor marked for it, and Clone copies
 * each slot and the condition list into a new board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// The board: Row lines of Column slots, slot index = line * Column + lane. Both players share
    /// it; a slot belongs to whoever controls the character on it. A battle line is three slots in a
    /// row (along a line, down a lane or diagonally) held by one player's characters. The slot
    /// machine duel plays on the first SlotRow lines only, line 0 being Player1's and line 1
    /// Player2's.
    /// </summary>
    public class Battlefield : ICloneable
    {
        public const int Row = 4;
        public const int Column = 3;
        public const int Size = Row * Column;
        public const int SlotRow = 2;
        public const int LineLength = 3;

        [JsonProperty("slots")]
        private readonly Dictionary<SlotEnum, Slot> slots;

        [JsonProperty("areaConditions")]
        private readonly List<AreaCondition> areaConditions;

        public Battlefield()
        {
            slots = new Dictionary<SlotEnum, Slot>();
            // Fills every index 0..Size-1 (12 slots), so GetSlot finds each slot enum the
            // conversion produces.
            for (int index = 0; index < Size; index++)
            {
                var slotEnum = SlotEnumExtMethod.ConvertIndexToSlotEnum(index);
                slots[slotEnum] = new Slot(slotEnum);
            }
            areaConditions = new List<AreaCondition>();
            BattlefieldType = BattlefieldType.Standard;
        }

        /// <summary>
        /// Json.NET matches these parameters to the "slots", "areaConditions" and BattlefieldType
        /// members by name, so renaming either side breaks reading saved boards.
        /// </summary>
        [JsonConstructor]
        public Battlefield(Dictionary<SlotEnum, Slot> slots, List<AreaCondition> areaConditions, BattlefieldType battlefieldType)
        {
            // A missing field in the JSON yields an empty map or list rather than null. An empty
            // map has no slots, so later GetSlot calls on it throw KeyNotFoundException.
            this.slots = slots ?? new Dictionary<SlotEnum, Slot>();
            this.areaConditions = areaConditions ?? new List<AreaCondition>();
            BattlefieldType = battlefieldType;
        }

        [JsonProperty]
        public BattlefieldType BattlefieldType { get; private set; }

        public void SetBattlefieldType(BattlefieldType type)
        {
            BattlefieldType = type;
        }

        public Slot GetSlot(SlotEnum slotEnum)
        {
            return slots[slotEnum];
        }

        public Slot GetSlotBySlotIndex(int index)
        {
            return slots[SlotEnumExtMethod.ConvertIndexToSlotEnum(index)];
        }

        public Dictionary<SlotEnum, Slot> GetSlots()
        {
            // Returns the live map, not a copy, so changes to it change this board.
            return slots;
        }

        public IEnumerable<SlotEnum> GetSlotEnumList()
        {
            // Sorting by the enum's numeric value gives a fixed slot order that does not depend on
            // how the dictionary happens to store its keys. The walking and listing methods below
            // rely on this order.
            return slots.Keys.OrderBy(slotEnum => (int)slotEnum);
        }

        public List<Slot> GetLineSlots(int line)
        {
            return GetLineSlotEnumList(line).Select(GetSlot).ToList();
        }

        public static List<SlotEnum> GetLineSlotEnumList(int line)
        {
            var list = new List<SlotEnum>();
            for (int lane = 0; lane < Column; lane++)
            {
                // Here line is a row index: the result is that row's Column slots, lane 0 first.
                list.Add(Slot.GetSlotEnum(line, lane));
            }
            return list;
        }

        /// <summary>
        /// Every slot holding a character, in slot order.
        /// </summary>
        public List<Slot> GetCharacterSlots()
        {
            return GetSlotEnumList().Select(GetSlot).Where(slot => slot.GetCharacter() != null).ToList();
        }

        public List<Slot> GetCharacterSlots(PlayerNo playerNo)
        {
            return GetCharacterSlots().Where(slot => slot.GetCharacter().Controller == playerNo).ToList();
        }

        public List<Slot> GetCharacterNotExistSlots()
        {
            return GetSlotEnumList().Select(GetSlot).Where(slot => slot.GetCharacter() == null).ToList();
        }

        public List<Character> GetCharacters(PlayerNo playerNo)
        {
            return GetCharacterSlots(playerNo).Select(slot => slot.GetCharacter()).ToList();
        }

        public Slot FindSlot(int cardId)
        {
            // Walks dictionary order and returns the first slot whose character has the id, or
            // null when the card is not on the board.
            foreach (var slot in slots.Values)
            {
                var character = slot.GetCharacter();
                if (character != null && character.CardId == cardId) return slot;
            }
            return null;
        }

        public Character FindCharacter(int cardId)
        {
            var slot = FindSlot(cardId);
            return slot == null ? null : slot.GetCharacter();
        }

        public void ForEachSlot(Action<Slot> action)
        {
            foreach (var slotEnum in GetSlotEnumList())
            {
                action(slots[slotEnum]);
            }
        }

        public void ForEachCharacter(Action<Character> action)
        {
            // The slot list is fixed before the first call. Each character is read from its slot
            // at call time, so an action that moves characters can change what later calls
            // receive.
            foreach (var slot in GetCharacterSlots())
            {
                action(slot.GetCharacter());
            }
        }

        /// <summary>
        /// Each character with the slot it stands on.
        /// </summary>
        public void ForEachCharacter(Action<Slot, Character> action)
        {
            foreach (var slot in GetCharacterSlots())
            {
                action(slot, slot.GetCharacter());
            }
        }

        /// <summary>
        /// The slots around a slot, diagonals included.
        /// </summary>
        public List<Slot> GetNearSlots(SlotEnum slotEnum)
        {
            return GetSlotEnumList().Where(other => SlotEnumHelper.IsNeighborSlotEnum(slotEnum, other)).Select(GetSlot).ToList();
        }

        /// <summary>
        /// The slots a character can step to: the surrounding empty slots and those holding an
        /// enemy.
        /// </summary>
        public List<Slot> FindSurroundEnemyAndEmptySlots(int cardId)
        {
            var result = new List<Slot>();
            var slot = FindSlot(cardId);
            // A card that is not on the board has no surroundings, so the result is empty.
            if (slot == null) return result;
            var controller = slot.GetCharacter().Controller;
            foreach (var near in GetNearSlots(slot.SlotEnum))
            {
                var character = near.GetCharacter();
                // The character's own slot would be left out even if GetNearSlots returned it,
                // since that slot's character shares the controller.
                if (character == null || character.Controller != controller)
                {
                    result.Add(near);
                }
            }
            return result;
        }

        /// <summary>
        /// Every straight run of LineLength slots: along each line, down each lane, and on both
        /// diagonals.
        /// </summary>
        public List<List<Slot>> GetAllLines()
        {
            return AllLineSlotEnums.Select(line => line.Select(GetSlot).ToList()).ToList();
        }

        public List<List<Slot>> GetAllLines(SlotEnum slotEnum)
        {
            return AllLineSlotEnums.Where(line => line.Contains(slotEnum)).Select(line => line.Select(GetSlot).ToList()).ToList();
        }

        /// <summary>
        /// Computed once, when the class is first used. Row, Column and LineLength are constants,
        /// so they are already set at that point.
        /// </summary>
        public static readonly List<List<SlotEnum>> AllLineSlotEnums = BuildLines();

        private static List<List<SlotEnum>> BuildLines()
        {
            var lines = new List<List<SlotEnum>>();
            // Each pair is {line step, lane step}: along a line, down a lane, diagonal toward
            // higher lanes, and diagonal toward lower lanes.
            int[][] directions = { new[] { 0, 1 }, new[] { 1, 0 }, new[] { 1, 1 }, new[] { 1, -1 } };
            foreach (var direction in directions)
            {
                for (int line = 0; line < Row; line++)
                {
                    for (int lane = 0; lane < Column; lane++)
                    {
                        int endLine = line + direction[0] * (LineLength - 1);
                        int endLane = lane + direction[1] * (LineLength - 1);
                        if (endLine < 0 || endLine >= Row || endLane < 0 || endLane >= Column) continue;
                        var run = new List<SlotEnum>();
                        for (int step = 0; step < LineLength; step++)
                        {
                            run.Add(Slot.GetSlotEnum(line + direction[0] * step, lane + direction[1] * step));
                        }
                        lines.Add(run);
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// The shards lying on each slot that holds a cosmic cube.
        /// </summary>
        public EnumDictionary<SlotEnum, int> FindCosmicCubeSlot()
        {
            var result = new EnumDictionary<SlotEnum, int>();
            foreach (var slotEnum in GetSlotEnumList())
            {
                var slot = slots[slotEnum];
                // Slots without a resource get no entry, so a board with no cubes gives an empty
                // dictionary.
                if (slot.HasResource())
                {
                    result[slotEnum] = slot.GetResource();
                }
            }
            return result;
        }

        public List<AreaCondition> GetAreaConditions()
        {
            return areaConditions;
        }

        public void ForeachAreaCondition(Action<AreaCondition> action)
        {
            // Iterates a snapshot, so the action may add or remove conditions without breaking the
            // loop. Conditions removed during the walk are still visited, and conditions added are
            // not.
            foreach (var condition in areaConditions.ToList())
            {
                action(condition);
            }
        }

        public void AddAreaCondition(AreaCondition condition)
        {
            areaConditions.Add(condition);
        }

        public void RemoveAreaCondition(int conditionId)
        {
            // Removes every condition with that id. An unknown id removes nothing.
            areaConditions.RemoveAll(condition => condition.ConditionId == conditionId);
        }

        public object Clone()
        {
            var slotCopy = new Dictionary<SlotEnum, Slot>();
            foreach (var pair in slots)
            {
                // Each slot is cloned, so changes to the copy's slots do not reach this board.
                slotCopy[pair.Key] = (Slot)pair.Value.Clone();
            }
            // If the condition copy is not a List<AreaCondition>, the cast yields null and the
            // constructor substitutes an empty list.
            return new Battlefield(slotCopy, CopyCollection.Clone(areaConditions) as List<AreaCondition>, BattlefieldType);
        }
    }
}
