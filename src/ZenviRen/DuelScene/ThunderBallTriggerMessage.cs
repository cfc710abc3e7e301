using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using Silvervine.LivedataContainer.Entities.Relational;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// No fields of its own beyond the base trigger data.
    /// </summary>
    public class ThunderBallTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
