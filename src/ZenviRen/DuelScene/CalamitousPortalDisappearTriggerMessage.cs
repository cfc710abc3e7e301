/*
 * Trigger message with no fields of its own beyond the base class.
 */
namespace ZenviRen.DuelScene
{
    public class CalamitousPortalDisappearTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
