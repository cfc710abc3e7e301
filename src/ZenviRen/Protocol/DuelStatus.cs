/*
 * Count is 2, the number of duel statuses before it.
 */
namespace ZenviRen.Protocol
{
    /// <summary>
    /// デュエルスタータス
    /// </summary>
    public enum DuelStatus 
    {
        PVE,
        PVP,
        Count,
    }
}
