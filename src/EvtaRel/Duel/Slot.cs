/*
 * A Slot holds the state of one board cell: its fixed SlotEnum position, the Character standing
 * there, a list of SlotFlag values and an ordered list of SlotCondition objects. Placing or
 * removing a character raises a characterChanged flag that stays set until
 * CharacterChangeProcessed is called, so a caller can poll IsCharacterChanged and then acknowledge
 * it. Recruit and move checks read flags, while emptiness, locking, shields and resources read
 * conditions. Geometry questions such as line, lane and neighbourhood go to the SlotEnum extension
 * methods and SlotEnumHelper.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;

namespace EvtaRel.Duel
{
    public class Slot : ICloneable
    {
        /// <summary>
        /// Every constructor and every character change sets this flag, and only
        /// CharacterChangeProcessed clears it. It is not a JsonProperty, but the JSON constructor
        /// calls UpdateCharacterChanged, so a deserialized slot starts out flagged.
        /// </summary>
        private bool characterChanged;

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public readonly SlotEnum SlotEnum;

        [JsonProperty]
        private Character character;

        public readonly List<SlotCondition> SlotConditions;

        public Slot(SlotEnum slotEnum, Character character = null)
        {
            SlotEnum = slotEnum;
            this.character = character;
            SlotConditions = new List<SlotCondition>();
            Flags = new List<SlotFlag>();
            // A newly built slot reports a change even when character is null.
            UpdateCharacterChanged();
        }

        [JsonConstructor]
        public Slot(SlotEnum slotEnum, Character character, List<SlotFlag> flags, List<SlotCondition> slotConditions)
        {
            SlotEnum = slotEnum;
            this.character = character;
            // Null lists from JSON become empty lists, so later Contains, Any and foreach calls on
            // them do not fail on null.
            Flags = flags ?? new List<SlotFlag>();
            SlotConditions = slotConditions ?? new List<SlotCondition>();
            UpdateCharacterChanged();
        }

        public Slot(Slot slot)
        {
            SlotEnum = slot.SlotEnum;
            if (slot.GetCharacter() != null)
            {
                // The copy gets the result of the character's own Clone rather than the same
                // reference.
                this.character = slot.GetCharacter().Clone() as Character;
            }
            else
            {
                this.character = null;
            }
            Flags = new List<SlotFlag>();
            // Flags go one at a time through SetFlagList into a fresh list, so the copy does not
            // share the source's list object.
            SetFlagList(slot.Flags);
            SlotConditions = CopyCollection.Clone(slot.SlotConditions) as List<SlotCondition>;
            // The pending-change state is carried over as it is, unlike the other two
            // constructors, which always set it.
            characterChanged = slot.characterChanged;
        }

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<SlotFlag> Flags { get; private set; }

        public PlayerNo PlayerNo
        {
            // An empty slot reports PlayerNo.Neutral; otherwise ownership follows the character's
            // Controller.
            get { return this.character == null ? PlayerNo.Neutral : this.character.Controller; }
        }

        public int Index
        {
            get { return this.SlotEnum.GetIndex(); }
        }

        public Character GetCharacter()
        {
            return this.character;
        }
        public void SetCharacter(Character inputCharacter)
        {
            this.character = inputCharacter;
            if (inputCharacter != null)
            {
                // This marks the character as having just entered a slot. A null argument empties
                // the slot without setting any character flag, but the change flag is still raised
                // below.
                inputCharacter.SetFlag(CharacterFlag.JustSlotEntered);
            }

            UpdateCharacterChanged();
        }
        public void RemoveCharacter()
        {
            this.character = null;

            UpdateCharacterChanged();
        }

        public int GetLane()
        {
            return this.SlotEnum.GetLane();
        }
        public int GetLine()
        {
            return this.SlotEnum.GetLine();
        }

        /// <summary>
        /// CosmicCubeCondition entries go to the front of the list and every other condition to the
        /// back. Iteration and the first-match lookups therefore visit resource cubes before
        /// anything else, with the most recently added cube first.
        /// </summary>
        public void SetSlotCondition(SlotCondition slotCondition)
        {
            if (slotCondition is CosmicCubeCondition)
            {
                this.SlotConditions.Insert(0, slotCondition);
            }
            else
            {
                this.SlotConditions.Add(slotCondition);
            }
        }
        public void ForeachSlotCondition(Action<SlotCondition> action)
        {
            foreach (var cond in this.SlotConditions)
            {
                action.Invoke(cond);
            }
        }
        /// <summary>
        /// Unknown ids are ignored silently; RemoveSlotCondition behaves the same way.
        /// </summary>
        public void SetConditionElapsedTurn(int conditionId, int turn)
        {
            SlotCondition condition = this.FindConditionById(conditionId);
            if (condition != null)
            {
                condition.ElapsedTurn = turn;
            }
        }
        public void RemoveSlotCondition(int conditionId)
        {
            SlotCondition condition = this.FindConditionById(conditionId);
            if (condition != null)
            {
                this.SlotConditions.Remove(condition);
            }
        }
        /// <summary>
        /// Returns the first condition with the id, or null. If ids are duplicated, only the
        /// earliest one in list order is ever found.
        /// </summary>
        public SlotCondition FindConditionById(int conditionId)
        {
            foreach (var condition in SlotConditions)
            {
                if (condition.ConditionId == conditionId) return condition;
            }
            return null;
        }
        /// <summary>
        /// Returns the first condition that is T or a subclass of T, or null if there is none.
        /// </summary>
        public T FindCondition<T>() where T : SlotCondition
        {
            foreach (var condition in SlotConditions)
            {
                var CT = condition as T;
                if (CT != null) return CT;
            }
            return null;
        }

        /// <summary>
        /// Either flag alone blocks recruiting; conditions such as LockSlotCondition are not
        /// consulted here.
        /// </summary>
        public bool AbleToRecruit()
        {
            return !(HasFlag(SlotFlag.DisableRecruit) || HasFlag(SlotFlag.LockedSlot));
        }

        public bool AbleToMove()
        {
            if (HasFlag(SlotFlag.LockedSlot) == true) return false;
            if (HasFlag(SlotFlag.DisableMoveTo) == true) return false;
            // This flag only blocks a move when the slot has no character; with a character
            // present it is ignored.
            if (HasFlag(SlotFlag.DisableMoveToWithoutCharacter) == true && GetCharacter() == null) return false;

            return true;
        }

        public bool HasFlag(SlotFlag flag)
        {
            return Flags.Contains(flag);
        }

        public bool HasShield()
        {
            return SlotConditions.Any(condition => condition is SlotShieldCondition);
        }

        public bool HasResource()
        {
            return SlotConditions.Any(condition => condition is CosmicCubeCondition);
        }
        /// <summary>
        /// Reads ShardCount from the first CosmicCubeCondition, so a slot without one yields 0.
        /// Because cubes are inserted at the front, this is the most recently added cube.
        /// </summary>
        public int GetResource()
        {
            var resourceCondition = GetResourceCondition();
            if (resourceCondition == null) return 0;

            return resourceCondition.ShardCount;
        }
        public CosmicCubeCondition GetResourceCondition()
        {
            foreach (var condition in this.SlotConditions)
            {
                var resourceCondition = condition as CosmicCubeCondition;
                if (resourceCondition != null) return resourceCondition;
            }
            return null;
        }

        /// <summary>
        /// A slot counts as empty only when it has no character, no LockSlotCondition and no
        /// CosmicCubeCondition. The LockedSlot flag is not checked here.
        /// </summary>
        public bool IsEmpty()
        {
            return GetCharacter() == null
                && IsLocked() == false
                && HasResource() == false;
        }

        public bool IsLocked()
        {
            return SlotConditions.Any(condition => condition is LockSlotCondition);
        }

        public object Clone()
        {
            Slot clone = new Slot(this);
            return clone;
        }

        public bool HasSlotCondition<T>() where T : SlotCondition
        {
            return GetSlotCondition<T>() != null;
        }

        public T GetSlotCondition<T>() where T : SlotCondition
        {
            foreach (var condition in SlotConditions)
            {
                var returnValue = condition as T;
                if (returnValue != null) return returnValue;
            }
            return null;
        }

        private void SetFlagList(IEnumerable<SlotFlag> inputFlags)
        {
            foreach (SlotFlag flag in inputFlags)
            {
                Flags.AddIfNotExist(flag);
            }
        }

        public static SlotEnum GetSlotEnum(int line, int lane)
        {
            // このシステムに依存したやり方を逐一実装するとややこしくなるため、一応列挙子は不連続だが想定通りの順序で立ち並んでいるという仮定で実装する
            int index = line * Battlefield.Column + lane;
            var slotEnum = SlotEnumExtMethod.ConvertIndexToSlotEnum(index);
            return slotEnum;
        }

        public bool IsNeighborSlot(Slot other)
        {
            return this.SlotEnum.IsNeighbor(other.SlotEnum);
        }

        public bool IsCrossNeighborSlot(Slot other)
        {
            return this.SlotEnum.IsCrossNeighbor(other.SlotEnum);
        }

        public bool IsCrossSlot(Slot other)
        {
            return this.SlotEnum.IsCross(other.SlotEnum);
        }

        /// <summary>
        /// Returns true for any pair not on a shared diagonal, including same-line, same-lane and
        /// otherwise unrelated pairs. The static overload below instead asks SlotEnumHelper whether
        /// the two share a line or a lane.
        /// </summary>
        public bool IsCrissCrossSlot(Slot other)
        {
            return this.SlotEnum.IsCross(other.SlotEnum) == false;
        }

        public static bool IsNeighborSlot(Slot a, Slot b)
        {
            return SlotEnumHelper.IsNeighborSlotEnum(a.SlotEnum, b.SlotEnum);
        }

        public static bool IsCrossNeighborSlot(Slot a, Slot b)
        {
            return SlotEnumHelper.IsCrossNeighborSlotEnum(a.SlotEnum, b.SlotEnum);
        }

        public static bool IsCrossSlot(Slot a, Slot b)
        {
            return SlotEnumHelper.IsCrossSlotEnum(a.SlotEnum, b.SlotEnum);
        }

        public static bool IsCrissCrossSlot(Slot a, Slot b)
        {
            return SlotEnumHelper.IsCrissCrosSlotEnum(a.SlotEnum, b.SlotEnum);
        }

        public bool IsCharacterChanged()
        {
            return this.characterChanged;
        }

        /// <summary>
        /// Only ever sets the flag; a caller acknowledges the change through
        /// CharacterChangeProcessed.
        /// </summary>
        public void UpdateCharacterChanged()
        {
            this.characterChanged = true;
        }

        public void CharacterChangeProcessed()
        {
            this.characterChanged = false;
        }
    }
}
