/*
 * Trigger message that adds two separate slot lists, BuffTargets and DebuffTargets, alongside the
 * inherited trigger fields.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class UltronSummonBotOnHitTriggerMessage : TriggerPresentationMessageBase
    {
        public System.Collections.Generic.List<Slot> BuffTargets;
        public System.Collections.Generic.List<Slot> DebuffTargets;
    }
}
