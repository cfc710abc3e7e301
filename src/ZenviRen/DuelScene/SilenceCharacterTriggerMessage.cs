/*
 * Trigger message that adds one integer, ConditionID, to the inherited trigger fields.
 */
namespace ZenviRen.DuelScene
{
    public class SilenceCharacterTriggerMessage : TriggerPresentationMessageBase
    {
        public int ConditionID;
    }
}
