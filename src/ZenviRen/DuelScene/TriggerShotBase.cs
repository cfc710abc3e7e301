using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The shot of one trigger, made by a routine of the trigger shot factory from the trigger's
    /// presentation data (null for a trigger shown without data).
    /// </summary>
    public class TriggerShotBase : PresentationShotBase
    {
        protected readonly TriggerPresentationData Trigger;

        public TriggerShotBase(TriggerPresentationData trigger)
        {
            this.Trigger = trigger;
        }

        /// <summary>
        /// Puts the shot of the execution on this timeline from startTime on and returns the time
        /// at which it ends; an execution with no shot ends at once.
        /// </summary>
        protected float Merge(IExecution execution, Duel duel, float startTime)
        {
            var query = new PresentationShotFactoryBase.QueryShot(execution, duel);
            if (!query.Query())
            {
                return startTime;
            }

            return this.Merge(query.Shot, startTime);
        }
    }

    /// <summary>
    /// A trigger shot that shows the trigger's inner executions itself, at the times it chooses;
    /// the trigger shot factory then adds no shot of its own for them.
    /// </summary>
    public class UnrolledShotBase : TriggerShotBase
    {
        public UnrolledShotBase(TriggerPresentationData trigger) : base(trigger)
        {
        }

    }
}
