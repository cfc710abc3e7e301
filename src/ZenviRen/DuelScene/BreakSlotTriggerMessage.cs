/*
 * Adds no members, so only its type sets it apart from its base.
 */
namespace ZenviRen.DuelScene
{
    public class BreakSlotTriggerMessage : TriggerPresentationMessageBase
    {
    
    }
}
