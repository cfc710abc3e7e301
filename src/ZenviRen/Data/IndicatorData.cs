/*
 * Indicator kinds numbered implicitly from Camapign = 0, so inserting or reordering an entry
 * renumbers every later one.
 */
namespace ZenviRen.Data
{
    public enum IndicatorData
    {
        Camapign,
        Operation,
        OriginalComics,
        Mail,
        Friend,
        DailyMission,

        /// <summary>
        /// Numbering runs on across the blank line, so AttendanceCheck is 6.
        /// </summary>
        AttendanceCheck,
        Notice,
        EventQuest,
        EventStage,
        DailyStage,
        SpecialMission,
        AIPractice,
        RandomPVP,
        RankPVP,
        AdvancedArena,
        Challenge,
        NewCardBook,
        SpecialMissionCollection,
        NewCard,
        GuildJoin,
        GuildJoinRequest,
        DonateCard,
        GuildChat,
        GuildCardRequestable,
        ShopItemUpdated,
        ShopFreeGoldAvailable,
        ShopFreeBoosterPackAvaliable,
        Mission,
        DeckEditor,
        Guild,
        Shop,
    }
}
