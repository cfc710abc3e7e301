using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 타겟 슬롯의 블리츠 효과
    /// 타겟 슬롯에 기 효과
    /// 타겟 슬롯의 카드 피격 효과음(대미지)
    /// 타겟 슬롯의 카드 피격 효과(대미지)
    /// </summary>
    public class ShuriBeamTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// IsFirst defaults to false unless the builder sets it.
        /// </summary>
        public bool IsFirst;
    }
}
