using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 오딘 - BattleLineTauntResolve 트리거 프레젠테이션.
    /// </summary> 
    public class OdinBattleLineTauntResolveTriggerMessage : TriggerPresentationMessageBase
    {
        public Leader LeaderTarget;

    }
}
