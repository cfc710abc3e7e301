/*
 * Count is 3, the number of pool kinds before it.
 */
namespace ZenviRen.Protocol
{
    /// <summary>
    /// カードプールの種類
    /// </summary>
    public enum CardPoolType
    {
        Season,
        List,
        MyDeck,
        Count,
    }
}
