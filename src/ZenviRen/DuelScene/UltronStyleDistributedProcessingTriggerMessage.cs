using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using Silvervine.LivedataContainer.Entities.Relational;

namespace ZenviRen.DuelScene
{
    public class UltronStyleDistributedProcessingTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
