/*
 * Lists fifteen mission kinds; Campaign and Tutorial come last, as values 13 and 14.
 */
using EvtaRel;

namespace ZenviRen.StageFactory {
    public enum MissionType {
        SummonCharacter,
        AllClearEnemy,
        AttackLeader,
        AttackLeaderWithValue,
        AttackLeaderOnce,
        DefeatLeader,
        DefeatEnemy,
        MaintainCharacter,
        MaintainLeaderHp,
        MoreCharacter,
        DefenceLeader,
        AllianceWithCharacter,
        AllianceWithTurret,
        Campaign,
        Tutorial,
    }
}
