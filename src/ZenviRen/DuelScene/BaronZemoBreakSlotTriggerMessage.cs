/*
 * Trigger message type that adds nothing to TriggerPresentationMessageBase.
 */
namespace ZenviRen.DuelScene
{
    public class BaronZemoBreakSlotTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
