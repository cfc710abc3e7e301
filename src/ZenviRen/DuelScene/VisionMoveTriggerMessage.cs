/*
 * Trigger message that adds two slots, InterSlot and TargetSlot, to the base.
 */
namespace ZenviRen.DuelScene
{
    public class VisionMoveTriggerMessage : TriggerPresentationMessageBase
    {
        public Slot InterSlot;
        public Slot TargetSlot;
    }
}
