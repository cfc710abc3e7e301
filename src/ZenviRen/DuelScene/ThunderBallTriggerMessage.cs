/*
 * Empty trigger message whose type is the only thing that differs from the base.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class ThunderBallTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
