using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using Silvervine.LivedataContainer.Entities;
using Silvervine.LivedataContainer.Entities.Relational;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// No extra fields; only the base trigger data is carried.
    /// </summary>
    public class DormammuSilenceTargetsTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
