/*
 * Two log origins: Unity itself, or the DebugSystem.
 */
namespace Melvezo
{
    public enum LogSource
    {
        Unity,
        DebugSystem,
    }
}
