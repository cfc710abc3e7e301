/*
 * Pairs a target slot with another slot, caches the distance between them from
 * DuelCalculator.GetSlotDistance at construction, and compares other distances against it within a
 * 0.01 tolerance.
 */
using System;

namespace EvtaRel.Duel
{
    public class SlotDistancePair
    {
        public readonly Slot TargetSlot;
        public readonly Slot Slot;
        public readonly float Distance;

        private const float TOLERENCE = 0.01f;

        public SlotDistancePair(Slot targetSlot, Slot slot)
        {
            TargetSlot = targetSlot;
            Slot = slot;
            Distance = DuelCalculator.GetSlotDistance(TargetSlot, Slot);
        }

        public bool IsSameDistance(float distance)
        {
            if (Math.Abs(distance - Distance) < TOLERENCE)
            {
                return true;
            }
            return false;
        }
    }
}
