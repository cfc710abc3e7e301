// Stand-in for the game's server, in process: keeps its users and answers the client's calls from their state.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    /// <summary>
    /// Answers one call: arg is the call's argument object, the result is the reply object. A
    /// LogicException becomes the error reply.
    /// </summary>
    public delegate JObject CallHandler(ServerSession session, JObject arg);

    /// <summary>
    /// One server per address. Game logic messages are JSON:
    /// request {"id", "category", "method", "arg"}, reply {"id", "ret"} or {"id", "error": {"msg"}}.
    /// </summary>
    public class GameServer
    {
        private static readonly Dictionary<string, GameServer> servers = new Dictionary<string, GameServer>();

        private readonly Dictionary<string, CallHandler> handlers = new Dictionary<string, CallHandler>();
        private readonly Dictionary<long, ServerSession> sessions = new Dictionary<long, ServerSession>();
        private readonly Dictionary<long, ServerUser> users = new Dictionary<long, ServerUser>();
        private long lastSessionId;
        private long lastUserId;

        public string Address { get; private set; }

        /// <summary>
        /// False while the network to the server is down: handshakes and repairs fail, open links
        /// drop, sessions stay.
        /// </summary>
        public bool Reachable { get; private set; }

        public IEnumerable<ServerUser> Users { get { return users.Values; } }

        public Timestamp StartedAt { get; private set; }

        /// <summary>
        /// The server at this address; the first request for an address starts it.
        /// </summary>
        public static GameServer Find(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            GameServer server;
            if (!servers.TryGetValue(address, out server))
            {
                server = new GameServer(address);
                servers.Add(address, server);
            }
            return server;
        }

        private GameServer(string address)
        {
            Address = address;
            Reachable = true;
            StartedAt = ServerClock.Now;
            AnonymousCalls.Register(this);
            StoryCalls.Register(this);
            InstantTicketCalls.Register(this);
            EventStageCalls.Register(this);
            QuestCalls.Register(this);
            TrialCalls.Register(this);
            InfinityCalls.Register(this);
            AIDuelCalls.Register(this);
            ChallengeCalls.Register(this);
            AccountCalls.Register(this);
            CouponCalls.Register(this);
            DailyMissionCalls.Register(this);
            CardCalls.Register(this);
            DeckCalls.Register(this);
            CollectionCalls.Register(this);
            TestingCalls.Register(this);
            FriendCalls.Register(this);
            MailCalls.Register(this);
            GuildCalls.Register(this);
            ShopCalls.Register(this);
            InstantPVPCalls.Register(this);
            RankingPVPCalls.Register(this);
            RankingArenaCalls.Register(this);
            LabArenaCalls.Register(this);
            PVPRooms.Register(this);
        }

        public void Handle(string category, string method, CallHandler handler)
        {
            handlers[category + "." + method] = handler;
        }

        public void SetReachable(bool reachable)
        {
            Reachable = reachable;
            if (!reachable)
            {
                foreach (var session in new List<ServerSession>(sessions.Values))
                {
                    if (session.Connection != null)
                    {
                        var connection = session.Connection;
                        session.Connection = null;
                        connection.LinkLost();
                    }
                }
            }
        }

        /// <summary>
        /// Closes the user's sessions; their clients are told why.
        /// </summary>
        public void Kick(ServerUser user, KickReason reason)
        {
            foreach (var session in new List<ServerSession>(sessions.Values))
            {
                if (session.User == user)
                {
                    KickSession(session, reason);
                }
            }
        }

        public ServerUser CreateUser(string name)
        {
            var user = new ServerUser(++lastUserId, name, Guid.NewGuid().ToString("N"));
            NewUserContent.Give(user);
            ShopCalls.Stock(user);
            user.Document.TakePatch();
            users.Add(user.Id, user);
            return user;
        }

        public ServerUser FindUserByName(string name)
        {
            foreach (var user in users.Values)
            {
                if ((string)user.Document.Read("account", "")["name"] == name)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Whether a session of the user has its client connected.
        /// </summary>
        public bool IsOnline(ServerUser user)
        {
            foreach (var session in sessions.Values)
            {
                if (session.User == user && session.Connection != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A message the server sends on its own to the user's connected clients (an inbox
        /// message); lost when none is connected.
        /// </summary>
        public void Push(ServerUser user, JObject message)
        {
            foreach (var session in sessions.Values)
            {
                if (session.User == user)
                {
                    session.Send(message);
                }
            }
        }

        public ServerUser FindUserByToken(string token)
        {
            foreach (var user in users.Values)
            {
                if (user.Token == token)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Binds the session to the user. An older session of the same user is kicked.
        /// </summary>
        public void Login(ServerSession session, ServerUser user)
        {
            foreach (var other in new List<ServerSession>(sessions.Values))
            {
                if (other != session && other.User == user)
                {
                    KickSession(other, KickReason.DuplicateLogin);
                }
            }
            session.User = user;
        }

        /// <summary>
        /// Makes a call as the user, as that user's own client would (another player's move);
        /// a refused call throws its LogicException.
        /// </summary>
        public JObject Call(ServerUser user, string category, string method, JObject arg)
        {
            CallHandler handler;
            if (!handlers.TryGetValue(category + "." + method, out handler))
            {
                throw new LogicException("UNKNOWN_METHOD");
            }
            return handler(new ServerSession(this, 0, null) { User = user }, arg);
        }

        internal ServerSession OpenSession(Connection connection)
        {
            var session = new ServerSession(this, ++lastSessionId, connection);
            sessions.Add(session.Id, session);
            return session;
        }

        internal ServerSession RepairSession(ServerSession session, Connection connection)
        {
            if (!sessions.ContainsKey(session.Id))
            {
                return null;
            }
            session.Connection = connection;
            return session;
        }

        internal void CloseSession(ServerSession session)
        {
            sessions.Remove(session.Id);
            session.Connection = null;
        }

        internal void Receive(ServerSession session, byte[] data)
        {
            var request = JObject.Parse(Encoding.UTF8.GetString(data));
            var reply = new JObject();
            reply["id"] = request["id"];
            try
            {
                var name = (string)request["category"] + "." + (string)request["method"];
                CallHandler handler;
                if (!handlers.TryGetValue(name, out handler))
                {
                    throw new LogicException("UNKNOWN_METHOD");
                }
                var arg = request["arg"] as JObject ?? new JObject();
                reply["ret"] = handler(session, arg) ?? new JObject();
            }
            catch (LogicException e)
            {
                reply["error"] = new JObject { ["msg"] = e.Message };
            }
            session.Send(reply);
        }

        private void KickSession(ServerSession session, KickReason reason)
        {
            sessions.Remove(session.Id);
            var connection = session.Connection;
            session.Connection = null;
            if (connection != null)
            {
                connection.Kicked(reason, new Dictionary<string, string> { { "sessionId", session.Id.ToString() } });
            }
        }
    }

    public class ServerSession
    {
        public GameServer Server { get; private set; }
        public long Id { get; private set; }
        public ServerUser User { get; internal set; }
        internal Connection Connection { get; set; }

        internal ServerSession(GameServer server, long id, Connection connection)
        {
            Server = server;
            Id = id;
            Connection = connection;
        }

        /// <summary>
        /// The logged-in user; a call that needs one fails without it.
        /// </summary>
        public ServerUser RequireUser()
        {
            if (User == null)
            {
                throw new LogicException("NOT_LOGGED_IN");
            }
            return User;
        }

        /// <summary>
        /// A message for this session's client; lost if the link is down.
        /// </summary>
        public void Send(JObject message)
        {
            if (Connection != null)
            {
                Connection.Deliver(Encoding.UTF8.GetBytes(message.ToString(Formatting.None)));
            }
        }
    }

    /// <summary>
    /// A call refused by the game logic; the message is the error's name, e.g. "INVALID_DECK".
    /// </summary>
    public class LogicException : Exception
    {
        public LogicException(string msg) : base(msg)
        {
        }
    }
}
