using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Collects the executions of a step that takes several turns of calculation. Each added
    /// execution is also applied to a copy of the duel (Duel), so later calculations see the state
    /// the earlier executions leave. The real duel is not touched.
    /// </summary>
    public class ExecutionBuilder
    {
        public ExecutionBuilder(Duel duel)
        {
            Duel = (Duel)duel.Clone();
            Executions = new List<IExecution>();
        }

        public Duel Duel { get; private set; }

        public List<IExecution> Executions { get; private set; }

        public void Add(IExecution execution)
        {
            Executions.Add(execution);
            execution.Execute(Duel);
        }

        public void AddRange(IEnumerable<IExecution> executions)
        {
            foreach (var execution in executions)
            {
                Add(execution);
            }
        }
    }
}
