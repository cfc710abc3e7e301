// Stand-in for Silvervine's SilvervineServerEngine.KickReason (why the server closed a session).
namespace SilvervineServerEngine
{
    public enum KickReason
    {
        Unknown,
        DuplicateLogin,
        ServerShutdown,
    }
}
