/*
 * Plain trigger message type with no added fields or methods.
 */
namespace ZenviRen.DuelScene
{
    public class NovaBreakBattleLineTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
