using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 하오생 대상 몬스터 - 병목 프레젠테이션(조건자, 타임라인 특별 처리)   
    /// </summary>
    public class SupressiveFireConditionHandlerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// ConditionID stays 0 unless the builder sets it.
        /// </summary>
        public int ConditionID;
    }
}
