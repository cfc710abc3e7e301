/*
 * Count is 5, the number of collection kinds before it.
 */
namespace ZenviRen.Protocol {
    /// <summary>
    /// コレクションの種類.
    /// </summary>
    public enum CollectionType {
        TeamCard,
        SeasonCard,
        SpecialCard,
        SpecialStar,
        Minion,
        Count,
    }
}
