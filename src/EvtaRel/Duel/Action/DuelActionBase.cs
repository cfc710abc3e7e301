using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    /// <summary>
    /// Base of the actions: who acts, whether the action may run now (Validate, which reads the
    /// duel and changes nothing) and the executions it makes (Process). DuelProcessor applies the
    /// executions; Process itself must leave the duel untouched.
    /// </summary>
    public abstract class DuelActionBase : IDuelAction
    {
        protected DuelActionBase(PlayerNo playerNo)
        {
            this.playerNo = playerNo;
        }

        [JsonProperty]
        public PlayerNo playerNo { get; private set; }

        public abstract bool Validate(Duel duel);

        public abstract List<IExecution> Process(Duel duel);
    }
}
