/*
 * Season stages in order; their integer values are 0, 1 and 2.
 */
namespace ZenviRen.Protocol
{
    /// <summary>
    /// シーズンの進行段階.
    /// </summary>
    public enum SeasonPhase
    {
        Preparing,
        Running,
        Finishing,
    }
}
