/*
 * Deck check results; Valid is 0, so an unset result reads as Valid.
 */
namespace ZenviRen
{
    /// <summary>
    /// デッキの有効性判定結果
    /// </summary>
    public enum DeckValidType
    {
        Valid,
        IsNotFull,
        ZeroCostCharacterLack,
        UnavailableAction,
    }
}
