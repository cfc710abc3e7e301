/*
 * Trigger message that declares no members, so inherited base fields carry everything.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class DormammuSilenceTargetsTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
