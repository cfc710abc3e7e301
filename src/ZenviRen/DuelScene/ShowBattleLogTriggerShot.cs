using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 트리거 프레젠테이션을 배틀 로그에 기입하여 유저에게 어떤 조건으로 인해 캐릭터의 능력이 발동하였는지 알려주는 트리거 샷 입니다.
    /// </summary>
    public class ShowBattleLogTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// Passes a null trigger to the base, so this shot carries no trigger data.
        /// </summary>
        public ShowBattleLogTriggerShot() : base (null)
        {
            
        }
    }
}
