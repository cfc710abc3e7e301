/*
 * Duel-wide enums for duel type, battlefield layout, action logs, attack sources and condition
 * states; none sets explicit values, so each member's number is its position.
 */
namespace EvtaRel.Duel {
    public enum DuelType {
        RandomPVP,
        FriendPVP,
        RankingPVP,
        PVE,
        ServerPVE,
        SpecialMission,
        CampaignStage,
        OriginalStory,
        Trial,
        Challenge,
        Roguelike,
        RankingPVE,
        Replay,
        SlotPVE,
        SlotPVP,
        Infinity,
        LabArena,
    }

    /// <summary>
    /// Standard is 0, so an unset BattlefieldType reads as Standard.
    /// </summary>
    public enum BattlefieldType {
        Standard,
        SlotMachine,
    }

    public enum ActionLogType {
        Recruit,
        Move,
        ActionCard,
        Discard,
        AlloutAttack,
        KnockOut,
        Defeat,
    }

    public enum AttackedType {
        Battle,
        EventCard,
        Trigger,
        Debuff,
        SlotDamage,
        Collision,
        LeaderSkill,
        /// <summary>
        /// None is last here (value 7), not 0, so the default AttackedType is Battle.
        /// </summary>
        None,
    }

    public enum ConditionStatus {
        Add,
        Activate,
        Remove,
    }

    public enum ConditionType {
        Normal,
        Trap,
    }
}
