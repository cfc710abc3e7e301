// Stand-in for Silvervine's SilvervineServerEngine.IConnectionCallback (what a Connection reports to the game).
using System;
using System.Collections.Generic;

namespace SilvervineServerEngine
{
    public interface IConnectionCallback
    {
        void DebugLog(LogLevel lv, string message);
        void HandshakeFailed(HandshakeResultCode code);
        void KickedByServer(KickReason reason, Dictionary<string, string> detail);
        void HandshakeSucceeded(long sessionId);
        void ReceivedGameLogicMessageFromServer(ArraySegment<byte> data);
        void SessionRepairFailed(HandshakeResultCode code);
        void SessionRepairStarted();
        void SessionRepairSucceeded(long newSessionId);
    }
}
