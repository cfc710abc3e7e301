/*
 * Contract for a scenario condition, checked as true or false against the current Duel.
 */
namespace EvtaRel.Duel.Scenario.Condition
{
    public interface ICondition
    {
        bool Check(Duel duel);
    }
}
