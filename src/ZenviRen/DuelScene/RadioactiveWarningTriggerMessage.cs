using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 대미지 입기 직전, 대미지를 입는 대상에 대한 프레젠테이션 출력
    /// </summary>
    public class RadioactiveWarningStartTriggerMessage : TriggerPresentationMessageBase
    {}
    
    /// <summary>
    /// 각 턴 종료 후, 턴 정보 체크하는 트리거 프레젠테이션
    /// </summary>
    public class RadioactiveWarningEachTurnTriggerMessage : TriggerPresentationMessageBase
    {}
}
