/*
 * Four log severities, ordered from Info at zero up to Critical at three.
 */
namespace Melvezo
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error,
        Critical,
    }
}
