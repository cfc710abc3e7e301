/*
 * Implements the SilvervineServerEngine connection callback by forwarding each engine event to
 * SilvervineConnection. Handshake and session-repair successes call LoginCompleted. A handshake
 * failure, a repair failure or a kick calls OnError with a ConnectionError and the numeric code or
 * reason, and game-logic payloads go to DispatchMessage unchanged. Events are also written to the
 * console through StampDebugLog, while the engine's own DebugLog output is ignored.
 */
using System;
using System.Linq;

namespace ZenviRen.Connect
{
    /// <summary>
    /// 서버 로직으로 들어오는 메시지를 재처리해서 SilvervineConnection의 도움을 받아 Dispatch한다.
    /// </summary>
    public class ConnectionCallback : SilvervineServerEngine.IConnectionCallback
    {
        private SilvervineConnection connection;

        public ConnectionCallback(SilvervineConnection connection)
        {
            this.connection = connection;
        }

        public void DebugLog(SilvervineServerEngine.LogLevel lv, string message)
        {
            

        }

        public void HandshakeFailed(SilvervineServerEngine.HandshakeResultCode code)
        {
            StampDebugLog("Connection: HandshakeFailed. code={0}", code);
            // The enum code is passed as its integer value so OnError can take any of the three
            // failure kinds.
            connection.OnError(ConnectionError.HandshakeFailed, (int)code);
        }

        public void KickedByServer(SilvervineServerEngine.KickReason reason, System.Collections.Generic.Dictionary<string, string> detail)
        {
            // Details are flattened to key=value pairs joined by commas; for example, entries a→1
            // and b→2 become a=1, b=2.
            var details = detail.Select((x) => string.Format("{0}={1}", x.Key, x.Value)).ToArray();
            var joinedDetails = string.Join(", ", details);
            StampDebugLog("Connection: KickedByServer. reason={0} details={1}",
                reason.ToString(), //enum의 경우 앞에 타입 정보가 붙어버리는 증상으로 추정됨
                joinedDetails
                );

            connection.OnError(ConnectionError.KickedByServer, (int)reason);
        }

        public void HandshakeSucceeded(long sessionId)
        {
            StampDebugLog("Connection: HandshakeSucceeded 로그인 성공! sessionId={0}", sessionId);
            connection.LoginCompleted();
        }

        public void ReceivedGameLogicMessageFromServer(ArraySegment<byte> data)
        {
            // The byte segment is handed over unchanged; SilvervineConnection handles the payload.
            connection.DispatchMessage(data);
        }

        public void SessionRepairFailed(SilvervineServerEngine.HandshakeResultCode code)
        {
            StampDebugLog("Connection: SessionRepairFailed 세션 복구가 실패했습니다. 재시도합니다. code={0}", code);
            connection.OnError(ConnectionError.SessionRepairFailed, (int)code);
        }

        public void SessionRepairStarted()
        {
            StampDebugLog("Connection: SessionRepairStarted 세션 복구 절차를 시작합니다.");
        }

        public void SessionRepairSucceeded(long newSessionId)
        {
            StampDebugLog("Connection: SessionRepairSucceeded 세션이 복구되었습니다. newSessionId={0}", newSessionId);
            // A repaired session completes login the same way a first handshake does.
            connection.LoginCompleted();
        }

        private void StampDebugLog(string format, params object[] args)
        {
            // Console.WriteLine formats with string.Format rules, so args fill the {0} and {1}
            // placeholders.
            Console.WriteLine(format, args);
        }
    }
}
