/*
 * Sort and filter keys; SortType puts None last, as 11, so its default is Name.
 */
namespace ZenviRen.UI {
    public enum SortType {
        Name,
        Level,
        Rarity,
        Star,
        Cost,
        Atk,
        Hp,
        AtkHp,
        Season,
        GetTime,
        Upradeable,
        None,
    }

    public enum FilterType {
        Cost,
        Rarity,
        Level,
        CardType,
        Ability,
        Season,
    }
}
