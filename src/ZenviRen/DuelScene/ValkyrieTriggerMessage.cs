/*
 * Trigger message type whose body is empty, so the base holds everything.
 */
namespace ZenviRen.DuelScene
{
    public class ValkyrieTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
