using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class UltronStyleDistributedProcessingTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
