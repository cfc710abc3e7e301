/*
 * Message that applies one floor effect to a list of target slots, set through properties after a
 * parameterless constructor.
 */
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.Presentation
{
    public class SetSlotEffectMessage : PresentationMessageBase
    {
        public SetSlotEffectMessage() { }
        
        public List<SlotEnum> TargetSlots { get; set; }
        public SlotFloorEffect FloorEffect { get; set; }
    }    
}
