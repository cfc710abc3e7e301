using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 레이저(보스만 출력)
    /// 방전(보스만 출력)
    /// 공격1정 히트(트리거 카드 피격)
    /// ForEach(Execute)
    /// -> ExecuteCocktailExecution의 결과값이 ForEachExecutedCommandBundle로 출력
    /// </summary>
    public class BlackMambaTriggerMessage : TriggerPresentationMessageBase
    {
        
    }
}
