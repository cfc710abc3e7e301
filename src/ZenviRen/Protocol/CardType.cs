/*
 * Count is 4, the number of card kinds before it.
 */
namespace ZenviRen.Protocol
{
    /// <summary>
    /// カードの種類.
    /// </summary>
    public enum CardType
    {
        MeleeCharacterCard,
        RangeCharacterCard,
        EventCard,
        LeaderCard,
        Count,
    }
}
