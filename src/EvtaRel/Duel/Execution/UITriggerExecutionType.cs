/*
 * Names three UI trigger execution kinds: Cost, Trigger and CardAvailable.
 */
namespace EvtaRel.Duel.Execution
{
    public enum UITriggerExecutionType
    {
        Cost,
        Trigger,
        CardAvailable
    }
}
