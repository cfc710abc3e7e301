/*
 * Two objective enums: one sorts objective controllers into four kinds, and the other lists
 * objective types, from account and shop actions to stage results and card use.
 */
namespace EvtaRel {
    public enum ObjectiveControllerType {
        Turn,
        Mission,
        Brief,
        StageNumber,
    }

    /// <summary>
    /// CreateUser is 0; a member added anywhere but the end shifts the value of every member after
    /// it.
    /// </summary>
    public enum ObjectiveType {
        CreateUser,
        CheckAttendance,
        LevelUpPlayer,
        LevelUpCard,
        CompleteDailyMission,
        DonateGuildCard,
        BuyProduct,
        BuyShopItem,
        UseMoney,
        WinStage,
        ClearStage,
        WinMode,
        WinModeWithLeader,
        WinWith,
        FinishMode,
        ReachArenaTier,
        UseCardRarity,
        UseCardType,
        UseCardCost,
        KnockOut,
        AttackCharacter,
        LineAttack,
        AcquireResources,
        ReplaceCard,
        AcquireLoot,
        UseCardSeason,
        UseCardName,
        UseCardSynergy,
    }
}
