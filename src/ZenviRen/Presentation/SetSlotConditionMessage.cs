using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// 슬롯의 상태를 설정 (바닥 장판)
    /// </summary>
    public class SetSlotConditionMessage : PresentationMessageBase
    {
        public SlotEnum SlotEnum;
        /// <summary>
        /// Setting takes a full SlotCondition, while removal only needs SlotEnum and ConditionId.
        /// </summary>
        public SlotCondition Condition;
    }

    /// <summary>
    /// 슬롯의 상태를 해제 
    /// </summary>
    public class RemoveSlotConditionMessage : PresentationMessageBase
    {
        public SlotEnum SlotEnum;
        /// <summary>
        /// The condition to clear is found by slot and condition id.
        /// </summary>
        public int ConditionId;
    }
}
