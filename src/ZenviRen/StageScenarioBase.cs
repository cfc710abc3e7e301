/*
 * Base for stage scenarios: Init sets the player and enemy numbers and creates new scenario and
 * take lists, and subclasses override Create to fill them, while the base Create returns null
 * after Init. Static helpers turn 1-based slot numbers into SlotEnum lists.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Scenario;
using ZenviRen.Cutscene.Take;
using Melvezo;

namespace ZenviRen
{
    public class StageScenarioBase
    {
        /// <summary>
        /// Builds a new list on every read, so SelectAllSlotsExcept can remove entries without
        /// changing later results.
        /// </summary>
        protected static List<SlotEnum> allSlots
        {
            get
            {
                var slots = new List<SlotEnum>();
                slots.Add(SlotEnum.Slot1);
                slots.Add(SlotEnum.Slot2);
                slots.Add(SlotEnum.Slot3);
                slots.Add(SlotEnum.Slot4);
                slots.Add(SlotEnum.Slot5);
                slots.Add(SlotEnum.Slot6);
                slots.Add(SlotEnum.Slot7);
                slots.Add(SlotEnum.Slot8);
                slots.Add(SlotEnum.Slot9);
                slots.Add(SlotEnum.Slot10);
                slots.Add(SlotEnum.Slot11);
                slots.Add(SlotEnum.Slot12);
                return slots;
            }
        }
        public static List<SlotEnum> SelectSlots(params int[] slots)
        {
            // Subtracts one before the cast, so SelectSlots(1, 3) yields the enum values 0 and 2;
            // duplicates are kept.
            return slots.Select((slot) => { return (SlotEnum) (slot - 1); }).ToList();
        }
        public static List<SlotEnum> SelectAllSlotsExcept(params int[] exceptSlots)
        {
            var selectedSlot = allSlots;
            foreach (var exceptSlot in exceptSlots)
            {
                var slotEnum = (SlotEnum) (exceptSlot - 1);
                // A number whose slot is absent from the list, including a repeat, changes
                // nothing; excepting 2 and 5 leaves ten slots.
                selectedSlot.Remove(slotEnum);
            }

            return selectedSlot;
        }
        
        protected PlayerNo PLAYER;
        /// <summary>
        /// Holds Player2 until Init replaces it with the opposite of the given player.
        /// </summary>
        protected PlayerNo ENEMY = PlayerNo.Player2;

        protected Scenario scenario;
        protected List<TakeBase> takes;

        protected RecruitOption FirstRecruitOption(RecruitOption option)
        {
            // Copies the option's fields but forces WaveOrder.First; fields not listed here keep
            // their defaults.
            return new RecruitOption()
            {
                WaveOrder = WaveOrder.First,
                BaseAtk = option.BaseAtk,
                FlagList = option.FlagList,
                Hp = option.Hp,
                IsQuickRecruit = option.IsQuickRecruit,
                Tag = option.Tag,
            };
        }

        protected void Init(PlayerNo playerNo)
        {
            PLAYER = playerNo;
            ENEMY = playerNo.GetOppositePlayerNo();
            scenario = new Scenario();
            takes = new List<TakeBase>();
        }
        
        public virtual Scenario Create(PlayerNo playerNo)
        {
            Init(playerNo);
            
            return null;
        }
    }
}
