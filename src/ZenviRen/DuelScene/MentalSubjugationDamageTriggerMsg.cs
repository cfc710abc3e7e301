using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{ 
    /// <summary>
    /// 캐릭터 상태 오브젝트 죽음 상태로 이펙트 출력
    /// </summary>
    public class MentalSubjugationDamageTriggerMsg : TriggerPresentationMessageBase
    {
        /// <summary>
        /// FormerDuration stays 0 unless the builder sets it.
        /// </summary>
        public float FormerDuration;
    }
}
