using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// Base of the executions. Execute changes the duel; an execution that only carries a
    /// presentation leaves Execute empty.
    /// </summary>
    public abstract class ExecutionBase : IExecution
    {
        [JsonProperty]
        public float AdditionalDelay { get; set; }

        public virtual void Execute(Duel duel)
        {
        }
    }

    /// <summary>
    /// Executions that close a chunk of presentation: the client shows everything up to and
    /// including one of these before the next.
    /// </summary>
    public abstract class PresentationTriggerExecution : ExecutionBase
    {
    }
}
