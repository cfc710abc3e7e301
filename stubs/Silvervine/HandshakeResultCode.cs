// Stand-in for Silvervine's SilvervineServerEngine.HandshakeResultCode (why a handshake or session repair failed).
namespace SilvervineServerEngine
{
    public enum HandshakeResultCode
    {
        Success,
        ServerNotFound,
        ServerUnavailable,
        SessionNotFound,
    }
}
