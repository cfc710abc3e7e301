/*
 * Duel log records for a battleline attack and for a discard. Both carry the player, a leader-side
 * flag and a list of character names. Only the attack record has a damage value, and only the
 * discard record has IsVisualized.
 */
using System.Collections.Generic;

using EvtaRel;

namespace ZenviRen.Presentation
{
    #region 전투 로그 기록 : 전투 라인 공격, 전투 라인 버림

    public class RecordBattleLineAttackDuelLogMessage : PresentationMessageBase
    {
        public PlayerNo PlayerNo;
        public bool IsMyLeader;
        public List<string> CharacterNameList;
        public int Damage;
    }

    public class RecordDiscardDuelLogMessage : PresentationMessageBase
    {
        public PlayerNo PlayerNo;
        public bool IsVisualized;
        public bool IsMyLeader;
        public List<string> CharacterNameList;
    }

    #endregion
}
