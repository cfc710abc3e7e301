using EvtaRel;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 해당 카드 ID로 생성된 (살아있는) 캐릭터를 사용된 카드 구역으로 이동시킵니다.
    /// </summary>
    public class MoveToUsedZoneMessage : MessageBase
    {
        /// <summary>
        /// Player, target index and card ID identify the character to move.
        /// </summary>
        public PlayerNo PlayerNo;
        public int TargetIndex;
        public int CardID;
        /// <summary>
        /// The character's object that moves into the zone.
        /// </summary>
        public GameObject CardObject;
    }
}
