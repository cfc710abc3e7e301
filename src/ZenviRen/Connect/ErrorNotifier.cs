/*
 * Failures start at 1, so a zero value matches no member.
 */
namespace ZenviRen.Connect
{
    public enum ConnectionError
    {
        HandshakeFailed = 1,
        KickedByServer = 2,
        SessionRepairFailed = 3,
    }
    public delegate void ErrorNotifier(ConnectionError error, int code);
}
