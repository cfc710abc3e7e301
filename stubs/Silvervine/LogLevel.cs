// Stand-in for Silvervine's SilvervineServerEngine.LogLevel (severity of the engine's own log lines).
namespace SilvervineServerEngine
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
    }
}
