/*
 * Empty TriggerPresentationMessageBase subclass whose whole content is the inherited fields.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class NightNurseHealNearbyTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
