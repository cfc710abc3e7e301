using System;
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;

namespace ZenviRen
{
    /// <summary>
    /// A match recorded for replay: the duel's parameters, the user's starting hand, and each
    /// action with the time it was taken and the executions it gave.
    /// </summary>
    public class ObserveData
    {
        public DuelParameter DuelParameter;
        public Hand Hand;
        public List<ObserveAction> Actions = new List<ObserveAction>();

        public void AddAction(DateTime dateTime, IDuelAction action)
        {
            Actions.Add(new ObserveAction { DateTime = dateTime, Action = action });
        }

        /// <summary>
        /// An execution, triggers' included, belongs to the action added last.
        /// </summary>
        public void AddExecution(IExecution execution)
        {
            Actions[Actions.Count - 1].Executions.Add(execution);
        }
    }

    public class ObserveAction
    {
        public DateTime DateTime;
        public IDuelAction Action;
        public List<IExecution> Executions = new List<IExecution>();
    }
}
