using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class UltronStyleDistributedProcessingTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// The leader whose beams strike the targets.
        /// </summary>
        public Leader Attackers;
    }
}
