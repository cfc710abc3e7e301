/*
 * Trigger message and shot that name a slot and the billboard effect for it. The shot queues the
 * message at its start and, unlike the other trigger shots here, adds no length.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class SetBillboardEffectMessage : TriggerPresentationMessageBase
    {
        public SlotEnum SlotEnum { get; set; }

        public string EffectName { get; set; }
    }

    public class SetBillboardEffectShot : TriggerShotBase
    {
        public SetBillboardEffectShot(SlotEnum slotEnum, string effectName) : base(null)
        {
            messages.Add(duration, new SetBillboardEffectMessage { SlotEnum = slotEnum, EffectName = effectName});
        }
    }
}
