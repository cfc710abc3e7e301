using System.Collections.Generic;
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 소환대상 소환위치에 화살이 뚝 박혀서 잠깐 남아있다가 사라짐
    /// </summary>
    public class ThunderGodsDescentTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// The player whose trigger it is.
        /// </summary>
        public PlayerNo PlayerNo;

        /// <summary>
        /// The characters that the storm takes off the board, each with its owner.
        /// </summary>
        public List<KeyValuePair<PlayerNo, Character>> DisappearedCharacters = new List<KeyValuePair<PlayerNo, Character>>();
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
