/*
 * Cleared is 0, so an unset state reads as Cleared.
 */
namespace ZenviRen
{
    /// <summary>
    /// ステージのクリア状態
    /// </summary>
    public enum StageState
    {
        Cleared,
        NotCleared,
        ToClear,
    }
}
