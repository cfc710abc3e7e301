/*
 * Adds no state to TriggerPresentationMessageBase; the class name is the only difference.
 */
namespace ZenviRen.DuelScene
{
    public class EnchantressLeaderHealTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
