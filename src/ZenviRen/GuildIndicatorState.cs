/*
 * Five guild indicator states numbered 0 to 4, then Max at 5, their count.
 */
namespace ZenviRen
{
    /// <summary>
    /// ギルドのインジケーター状態
    /// </summary>
    public enum GuildIndicatorState
    {
        Join,
        JoinRequest,
        DonateCard,
        Chat,
        CardRequestable,
        Max,
    }
}
