using ZenviRen.Presentation;
using EvtaRel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 커스텀 체크 - 없음 
    /// 타임라인 특별 처리   
    /// ResultChanges -> FireAlterationPoolToBoard(판에서 유물 풀에서 유물 이동)
    /// ResultChanges -> Execution Execute (보스 카드의 특별 처리)
    /// ResultChanges -> AlterationExecution Execute 
    /// </summary>
    public class CorvusTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
