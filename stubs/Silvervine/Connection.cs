// Stand-in for Silvervine's SilvervineServerEngine.Connection: a session with the game server, here the in-process server stand-in.
using System;
using System.Collections.Generic;
using SilvervineServerEngine.InProcess;

namespace SilvervineServerEngine
{
    /// <summary>
    /// Everything the server answers reaches the callback from Update, on the caller's thread,
    /// never from inside Connect or Send.
    /// </summary>
    public class Connection
    {
        public enum State
        {
            Closed,
            Handshaking,
            Engage,
            Repairing,
            RepairFailed,
        }

        private readonly IConnectionCallback callback;
        private readonly Queue<Action> events = new Queue<Action>();
        private readonly Queue<byte[]> unsent = new Queue<byte[]>();
        private GameServer server;
        private ServerSession session;

        public State CurrentState { get; private set; }
        public long SessionId { get; private set; }
        public string Address { get; private set; }

        public Connection(IConnectionCallback callback)
        {
            this.callback = callback;
            CurrentState = State.Closed;
        }

        public void Connect(string address)
        {
            Close();
            Address = address;
            CurrentState = State.Handshaking;
            events.Enqueue(Handshake);
        }

        /// <summary>
        /// Tries again to take back the session that the link lost.
        /// </summary>
        public void RepairSession()
        {
            if (Address == null || CurrentState == State.Engage || CurrentState == State.Repairing || CurrentState == State.Handshaking)
            {
                return;
            }
            StartRepair();
        }

        public void Close()
        {
            if (session != null)
            {
                session.Server.CloseSession(session);
            }
            session = null;
            server = null;
            SessionId = 0;
            events.Clear();
            unsent.Clear();
            CurrentState = State.Closed;
        }

        /// <summary>
        /// A game logic message for the server. While the link is being repaired it waits and goes
        /// out once the session is back.
        /// </summary>
        public void Send(ArraySegment<byte> data)
        {
            var copy = new byte[data.Count];
            Array.Copy(data.Array, data.Offset, copy, 0, data.Count);
            if (CurrentState == State.Engage)
            {
                server.Receive(session, copy);
            }
            else if (session != null || CurrentState == State.Handshaking)
            {
                unsent.Enqueue(copy);
            }
            else
            {
                callback.DebugLog(LogLevel.Warning, "message dropped: not connected");
            }
        }

        /// <summary>
        /// Delivers what has arrived since the last call: handshake and repair results, kicks, and
        /// the server's messages. What arrives during delivery waits for the next call. Returns how
        /// many were delivered.
        /// </summary>
        public int Update()
        {
            var count = events.Count;
            var delivered = 0;
            for (; delivered < count && events.Count > 0; delivered++)
            {
                events.Dequeue()();
            }
            return delivered;
        }

        internal void Deliver(byte[] data)
        {
            events.Enqueue(() =>
            {
                if (CurrentState == State.Engage)
                {
                    callback.ReceivedGameLogicMessageFromServer(new ArraySegment<byte>(data));
                }
            });
        }

        internal void Kicked(KickReason reason, Dictionary<string, string> detail)
        {
            session = null;
            SessionId = 0;
            unsent.Clear();
            CurrentState = State.Closed;
            events.Clear();
            events.Enqueue(() => callback.KickedByServer(reason, detail));
        }

        internal void LinkLost()
        {
            if (CurrentState == State.Engage)
            {
                StartRepair();
            }
        }

        private void StartRepair()
        {
            CurrentState = State.Repairing;
            events.Enqueue(() => callback.SessionRepairStarted());
            events.Enqueue(Repair);
        }

        private void Handshake()
        {
            if (CurrentState != State.Handshaking)
            {
                return;
            }
            server = GameServer.Find(Address);
            if (server == null || !server.Reachable)
            {
                var code = server == null ? HandshakeResultCode.ServerNotFound : HandshakeResultCode.ServerUnavailable;
                server = null;
                unsent.Clear();
                CurrentState = State.Closed;
                callback.HandshakeFailed(code);
                return;
            }
            session = server.OpenSession(this);
            SessionId = session.Id;
            CurrentState = State.Engage;
            callback.HandshakeSucceeded(SessionId);
            Flush();
        }

        private void Repair()
        {
            if (CurrentState != State.Repairing)
            {
                return;
            }
            if (server == null || session == null)
            {
                CurrentState = State.Closed;
                callback.SessionRepairFailed(HandshakeResultCode.SessionNotFound);
                return;
            }
            if (!server.Reachable)
            {
                CurrentState = State.RepairFailed;
                callback.SessionRepairFailed(HandshakeResultCode.ServerUnavailable);
                return;
            }
            var repaired = server.RepairSession(session, this);
            if (repaired == null)
            {
                session = null;
                SessionId = 0;
                unsent.Clear();
                CurrentState = State.Closed;
                callback.SessionRepairFailed(HandshakeResultCode.SessionNotFound);
                return;
            }
            session = repaired;
            SessionId = session.Id;
            CurrentState = State.Engage;
            callback.SessionRepairSucceeded(SessionId);
            Flush();
        }

        private void Flush()
        {
            while (unsent.Count > 0 && CurrentState == State.Engage)
            {
                server.Receive(session, unsent.Dequeue());
            }
        }
    }
}
