/*
 * Pairs trigger data with a card-holder GameObject on plain PresentationMessageBase, outside the
 * trigger base.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class ShadowStrikeTriggerMessage : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
        public UnityEngine.GameObject CardHolder;
    }
}
