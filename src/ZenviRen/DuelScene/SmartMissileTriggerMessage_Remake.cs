/*
 * Trigger message that declares nothing, so its payload is the inherited base members.
 */
namespace ZenviRen.DuelScene
{
    public class SmartMissileTriggerMessage_Remake : TriggerPresentationMessageBase
    {
     
    }
}
