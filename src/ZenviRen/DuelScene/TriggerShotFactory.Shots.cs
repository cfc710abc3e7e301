using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public partial class TriggerShotFactoryBase
    {
        /// <summary>
        /// The trigger's source slot and its targets, set with Trigger for each [Shot] routine.
        /// </summary>
        protected Slot From;
        protected List<Slot> Targets;
        protected List<Leader> LeaderTargets;
    }

    /// <summary>
    /// The shots of the triggers: each [Shot] routine presents the triggers whose presentation
    /// data names it (FunctionName); it reads From, Targets, LeaderTargets and Trigger.
    /// </summary>
    public partial class TriggerShotFactory : TriggerShotFactoryBase
    {
        /// <summary>
        /// Every trigger in low quality: its source and targets blink.
        /// </summary>
        [Shot]
        PresentationShotBase LowQualityDefault(TriggerExecution exec)
        {
            return new TriggerBlinkShot(this.From, this.Targets, PresentationTimingConstants.TriggerBasic);
        }

        /// <summary>
        /// A condition of the system (no source card): its targets blink.
        /// </summary>
        [Shot]
        PresentationShotBase SystemConditionPresentation(ConditionTriggerExecution exec)
        {
            return new TriggerBlinkShot(null, this.Targets, PresentationTimingConstants.ConditionTriggerDefault);
        }
    }

    /// <summary>
    /// The trigger's source and targets blink, with no effect of its own.
    /// </summary>
    public class TriggerBlinkShot : TriggerShotBase
    {
        public TriggerBlinkShot(Slot from, List<Slot> targets, float blinkDuration) : base(null)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, HitBlinkList = targets ?? new List<Slot>() });
            duration += blinkDuration;
        }
    }
}
