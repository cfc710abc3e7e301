namespace EvtaRel.Duel.Scenario.Condition
{
    /// <summary>
    /// Holds while the duel is in the phase.
    /// </summary>
    public class IsPhase : ICondition
    {
        public readonly Phase Phase;

        public IsPhase(Phase phase)
        {
            Phase = phase;
        }

        public bool Check(Duel duel)
        {
            return duel.Phase == Phase;
        }
    }

    /// <summary>
    /// Marks an instruction for development builds only; the scenario module checks the build.
    /// </summary>
    public class IsConfigDev : ICondition
    {
        public bool Check(Duel duel)
        {
            return true;
        }
    }

    /// <summary>
    /// Marks an instruction for release builds only; the scenario module checks the build.
    /// </summary>
    public class IsConfigNotDev : ICondition
    {
        public bool Check(Duel duel)
        {
            return true;
        }
    }
}
