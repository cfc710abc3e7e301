using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 소환대상 소환위치에 화살이 뚝 박혀서 잠깐 남아있다가 사라짐
    /// </summary>
    public class ThunderGodsDescentTriggerMessage : TriggerPresentationMessageBase
    {
    }
    
    /// <summary>
    /// 입장 딜레이용 트리거샷
    /// </summary>
    public class ThunderGodsDescentRecruitTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// Passes a null trigger to the base; this shot carries no trigger data and adds no
        /// messages.
        /// </summary>
        public ThunderGodsDescentRecruitTriggerShot() : base (null)
        {
            
        }
    }
}
