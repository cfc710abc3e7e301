// Stand-in for the game's server: the calls a session may make before it logs in (category "Anonymous").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class AnonymousCalls
    {
        public static void Register(GameServer server)
        {
            server.Handle("Anonymous", "NewUser", NewUser);
            server.Handle("Anonymous", "LoginSession", LoginSession);
            server.Handle("Anonymous", "IsAvailableName", (session, arg) => new JObject { ["isAvailable"] = IsAvailableName(session, (string)arg["name"]) });
        }

        /// <summary>
        /// A name is available when it is not empty and no user has it.
        /// </summary>
        private static bool IsAvailableName(ServerSession session, string name)
        {
            return !string.IsNullOrEmpty(name) && session.Server.FindUserByName(name) == null;
        }

        /// <summary>
        /// {name} -> {userId, token}: a new user with the starting content, under a name no other
        /// user has.
        /// </summary>
        private static JObject NewUser(ServerSession session, JObject arg)
        {
            var name = (string)arg["name"];
            if (!IsAvailableName(session, name))
            {
                throw new LogicException("INVALID_NAME");
            }
            var user = session.Server.CreateUser(name);
            return new JObject { ["userId"] = user.Id, ["token"] = user.Token };
        }

        /// <summary>
        /// {token} -> {userId, resyncList}: the session acts for the user from now on (the card
        /// renewal's rework rows given); the reply carries the user's whole document.
        /// </summary>
        private static JObject LoginSession(ServerSession session, JObject arg)
        {
            var user = session.Server.FindUserByToken((string)arg["token"]);
            if (user == null)
            {
                throw new LogicException("INVALID_USER_TOKEN");
            }
            session.Server.Login(session, user);
            CardCalls.Rework(user);
            user.Document.TakePatch();
            return new JObject
            {
                ["userId"] = user.Id,
                ["resyncList"] = JArray.FromObject(user.Document.ResyncAll()),
            };
        }
    }
}
