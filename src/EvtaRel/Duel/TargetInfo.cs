/*
 * Describes one chosen effect target as a leader, a character or an empty slot, together with the
 * player, slot and card it refers to. Instances are built from raw fields, from a board slot, or
 * for a player's leader, and a separate constructor rebuilds them from JSON with the type given
 * explicitly.
 */
using System;
using EvtaRel;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class TargetInfo : ICloneable
    {
        public enum Type
        {
            Leader,
            Character,
            Slot,
        }

        public readonly Type TargetType;
        public readonly PlayerNo PlayerNo;
        public readonly SlotEnum? SlotEnum;
        public readonly int? CharacterId; //誰をターゲットにするか
        public readonly string TargetName;

        /// <summary>
        /// The type is inferred: a character id makes it Character, otherwise a missing slot makes
        /// it Leader, otherwise Slot; for example (P1, null) gives Leader.
        /// </summary>
        public TargetInfo(PlayerNo playerNo, SlotEnum? slotEnum, int? characterId = null, string targetName = "")
        {
            if (characterId.HasValue)
                TargetType = Type.Character;
            else if (slotEnum.HasValue == false)
                TargetType = Type.Leader;
            else
                TargetType = Type.Slot;

            PlayerNo = playerNo;
            SlotEnum = slotEnum;
            CharacterId = characterId;
            TargetName = targetName;
        }

        /// <summary>
        /// Takes the player from the slot itself; an empty slot yields a Slot target with an empty
        /// name.
        /// </summary>
        public TargetInfo(Slot slot)
        {
            var character = slot.GetCharacter();
            if (character == null)
            {
                TargetType = Type.Slot;
                CharacterId = null;
                TargetName = string.Empty;
            }
            else
            {
                TargetType = Type.Character;
                CharacterId = character.CardId;
                TargetName = character.Name;
            }

            PlayerNo = slot.PlayerNo;
            SlotEnum = slot.SlotEnum;
        }

        public TargetInfo(PlayerNo playerNo)
        {
            TargetType = Type.Leader;
            PlayerNo = playerNo;
            SlotEnum = null;
            CharacterId = null;
            TargetName = "Leader";
        }

        [JsonConstructor]
        public TargetInfo(Type targetType, PlayerNo playerNo, SlotEnum? slotEnum, int? characterId, string targetName)
        {
            TargetType = targetType;
            PlayerNo = playerNo;
            SlotEnum = slotEnum;
            CharacterId = characterId;
            TargetName = targetName;
        }

        /// <summary>
        /// スロットからTargetInfoを作成
        /// </summary>
        public static TargetInfo ConvertSlotToTargetInfo(Slot slot)
        {
            int? characterId = null;
            // Unlike the Slot constructor, the player comes from the occupying character's
            // controller, and stays Neutral when the slot is empty.
            PlayerNo playerNo = PlayerNo.Neutral;
            string targetName = string.Empty;
            if (slot.GetCharacter() != null)
            {
                characterId = slot.GetCharacter().CardId;
                playerNo = slot.GetCharacter().Controller;
                targetName = slot.GetCharacter().Name;
            }

            return new TargetInfo(playerNo, slot.SlotEnum, characterId, targetName);
        }

        public object Clone()
        {
            // Goes through the inferring constructor, so TargetType is recomputed from the copied
            // fields rather than copied.
            return new TargetInfo(PlayerNo, SlotEnum, CharacterId, TargetName);
        }
    }
}
