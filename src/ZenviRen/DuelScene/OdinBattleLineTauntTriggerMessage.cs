using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 오딘 - BattleLineTaunt 트리거 프레젠테이션. 
    /// </summary>
    public class OdinBattleLineTauntTriggerMessage : TriggerPresentationMessageBase
    {
        public Leader LeaderTarget;

    }
}
