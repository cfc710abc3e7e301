using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;
using ZenviRen.Protocol;

namespace ZenviRen.Connect
{
    /// <summary>
    /// The game's server calls over a Silvervine connection. A call goes out as the game logic
    /// message {"id", "category", "method", "arg"}; the server answers {"id", "ret"} or
    /// {"id", "error": {"msg"}}. Callbacks run from Update.
    /// </summary>
    public class SilvervineConnection : ISilvervineConnection
    {
        private readonly Connection connection;
        private readonly Dictionary<long, Action<JObject>> pending = new Dictionary<long, Action<JObject>>();
        private readonly Queue<Action> deferred = new Queue<Action>();
        private readonly JsonSerializer serializer = JsonSerializer.CreateDefault();
        private long lastRequestId;

        /// <summary>
        /// The handshake or a session repair succeeded.
        /// </summary>
        public event Action Engaged;

        /// <summary>
        /// The link failed: handshake, kick or session repair.
        /// </summary>
        public event ErrorNotifier ErrorOccurred;

        /// <summary>
        /// A call's Ret arrived; raised before the call's own callback.
        /// </summary>
        public event Action<object> Replied;

        /// <summary>
        /// A message the server sent on its own: {"inbox": {"type", "message"}}.
        /// </summary>
        public event InboxMessageCallback InboxReceived;

        public Connection.State State { get { return connection.CurrentState; } }

        public SilvervineConnection()
        {
            connection = new Connection(new ConnectionCallback(this));
        }

        public void Connect(string address)
        {
            FailPending("Disconnected");
            connection.Connect(address);
        }

        public void RepairSession()
        {
            connection.RepairSession();
        }

        public void Close()
        {
            FailPending("Disconnected");
            connection.Close();
        }

        public void Update()
        {
            connection.Update();
            var count = deferred.Count;
            for (var i = 0; i < count; i++)
            {
                deferred.Dequeue()();
            }
        }

        public ResType Send<ReqType, ResType>(string category, string method, ReqType arg) where ResType : class
        {
            var done = false;
            ResType result = null;
            SendAsync<ReqType, ResType>(category, method, arg,
                ret => { result = ret; done = true; },
                error => { Console.WriteLine("{0}.{1} failed: {2}", category, method, error.msg); done = true; });
            while (!done && connection.Update() > 0)
            {
            }
            return result;
        }

        /// <summary>
        /// A caller that gives no errorCallback (ShopModule.BuyCardByGold) has its refusals dropped.
        /// </summary>
        public void SendAsync<ReqType, ResType>(string category, string method, ReqType arg, Action<ResType> callback, Action<LogicError> errorCallback) where ResType : class
        {
            errorCallback = errorCallback ?? (error => { });
            if (connection.CurrentState == Connection.State.Closed)
            {
                deferred.Enqueue(() => errorCallback(new LogicError("NotConnected")));
                return;
            }

            var id = ++lastRequestId;
            pending.Add(id, reply =>
            {
                var error = reply["error"] as JObject;
                if (error != null)
                {
                    errorCallback(error.ToObject<LogicError>(serializer));
                    return;
                }
                ResType ret;
                try
                {
                    ret = reply["ret"].ToObject<ResType>(serializer);
                }
                catch (Exception e)
                {
                    errorCallback(new LogicError("InvalidReply: " + (e.InnerException ?? e).Message));
                    return;
                }
                if (Replied != null)
                {
                    Replied(ret);
                }
                callback(ret);
            });

            var request = new JObject
            {
                ["id"] = id,
                ["category"] = category,
                ["method"] = method,
                ["arg"] = arg == null ? new JObject() : JObject.FromObject(arg, serializer),
            };
            connection.Send(new ArraySegment<byte>(Encoding.UTF8.GetBytes(request.ToString(Formatting.None))));
        }

        public void OnError(ConnectionError error, int code)
        {
            // A failed handshake or a kick ends the session, and with it every call still waiting.
            // A failed repair may still be repaired, so its calls wait, unless the session is gone.
            if (error != ConnectionError.SessionRepairFailed || connection.CurrentState == Connection.State.Closed)
            {
                FailPending(error.ToString());
            }
            if (ErrorOccurred != null)
            {
                ErrorOccurred(error, code);
            }
        }

        public void LoginCompleted()
        {
            if (Engaged != null)
            {
                Engaged();
            }
        }

        public void DispatchMessage(ArraySegment<byte> data)
        {
            var message = JObject.Parse(Encoding.UTF8.GetString(data.Array, data.Offset, data.Count));
            var id = message["id"];
            var inbox = message["inbox"] as JObject;
            if (id == null && inbox != null && InboxReceived != null)
            {
                InboxReceived(inbox.ToObject<InboxMsg>(serializer));
                return;
            }
            Action<JObject> handler;
            if (id == null || !pending.TryGetValue((long)id, out handler))
            {
                Console.WriteLine("Connection: unexpected message {0}", message.ToString(Formatting.None));
                return;
            }
            pending.Remove((long)id);
            handler(message);
        }

        private void FailPending(string msg)
        {
            var handlers = new List<Action<JObject>>(pending.Values);
            pending.Clear();
            var reply = new JObject { ["error"] = new JObject { ["msg"] = msg } };
            foreach (var handler in handlers)
            {
                handler(reply);
            }
        }
    }
}
