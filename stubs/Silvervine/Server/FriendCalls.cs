// Stand-in for the game's server: friends and friend requests between users (category "Friend").
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class FriendCalls
    {
        /// <summary>
        /// friendRequest rows' status: "I" on the side that sent it, "i" on the side that got it.
        /// </summary>
        const string SENT = "I";
        const string RECEIVED = "i";

        public static void Register(GameServer server)
        {
            server.Handle("Friend", "RequestCandidates", RequestCandidates);
            server.Handle("Friend", "InviteFriend", InviteFriend);
            server.Handle("Friend", "AcceptFriend", AcceptFriend);
            server.Handle("Friend", "RejectFriend", RejectFriend);
            server.Handle("Friend", "CancelInviteFriend", CancelInviteFriend);
            server.Handle("Friend", "DeleteFriend", DeleteFriend);
            server.Handle("Friend", "SyncFriend", SyncFriend);
            server.Handle("Friend", "GetOnlineFriendList", GetOnlineFriendList);
            server.Handle("Friend", "ReadUserCaches", ReadUserCaches);
        }

        /// <summary>
        /// {count} -> {candidateUserNames}: users who are neither friends nor in a request with
        /// the user, the most recent first.
        /// </summary>
        private static JObject RequestCandidates(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var names = session.Server.Users
                .Where(other => other != user && Related(user, other) == null)
                .OrderByDescending(other => other.Id)
                .Take((int)arg["count"])
                .Select(Name);
            return new JObject { ["candidateUserNames"] = new JArray(names) };
        }

        /// <summary>
        /// {friendName} -> {userPatch}: a request to the named user (USER_NOT_FOUND, SELF,
        /// ALREADY_FRIEND, ALREADY_REQUESTED); a request already come from that user is accepted.
        /// </summary>
        private static JObject InviteFriend(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var other = FindOther(session, arg);
            var related = Related(user, other);
            if (related == "friend")
            {
                throw new LogicException("ALREADY_FRIEND");
            }
            if (related == SENT)
            {
                throw new LogicException("ALREADY_REQUESTED");
            }
            if (related == RECEIVED)
            {
                MakeFriends(user, other);
            }
            else
            {
                WriteRequest(user, other, SENT);
                WriteRequest(other, user, RECEIVED);
            }
            return Patch(user);
        }

        /// <summary>
        /// {friendName} -> {userPatch}: the request from that user is taken; both are friends.
        /// </summary>
        private static JObject AcceptFriend(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var other = RequireRelated(session, arg, RECEIVED);
            MakeFriends(user, other);
            return Patch(user);
        }

        private static JObject RejectFriend(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var other = RequireRelated(session, arg, RECEIVED);
            RemoveRequests(user, other);
            return Patch(user);
        }

        private static JObject CancelInviteFriend(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var other = RequireRelated(session, arg, SENT);
            RemoveRequests(user, other);
            return Patch(user);
        }

        private static JObject DeleteFriend(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var other = RequireRelated(session, arg, "friend");
            user.Document.Remove("friend", Name(other));
            other.Document.Remove("friend", Name(user));
            return Patch(user);
        }

        /// <summary>
        /// {} -> {resyncList, userCaches}: the friend and request tables, and the users in them
        /// by id.
        /// </summary>
        private static JObject SyncFriend(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var resyncList = new JArray();
            var caches = new JObject();
            foreach (var table in new[] { "friend", "friendRequest" })
            {
                var resync = new DocumentTableResync { table = table };
                foreach (var row in user.Document.ReadAll(table))
                {
                    resync.rows.Add((string)row["userName"], row);
                    var other = session.Server.Users.FirstOrDefault(u => u.Id == (long)row["userId"]);
                    if (other != null)
                    {
                        caches[other.Id.ToString()] = UserCache(session.Server, other);
                    }
                }
                resyncList.Add(JObject.FromObject(resync));
            }
            return new JObject { ["resyncList"] = resyncList, ["userCaches"] = caches };
        }

        /// <summary>
        /// {} -> {statusList}: the friends who are connected, and the kind of duel they play.
        /// </summary>
        private static JObject GetOnlineFriendList(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var list = new JArray();
            foreach (var row in user.Document.ReadAll("friend"))
            {
                var other = session.Server.Users.FirstOrDefault(u => u.Id == (long)row["userId"]);
                if (other != null && session.Server.IsOnline(other))
                {
                    list.Add(new JObject { ["userId"] = other.Id, ["status"] = DuelStatus(other) });
                }
            }
            return new JObject { ["statusList"] = list };
        }

        /// <summary>
        /// {userNames} -> {userCaches}: the users of those names, in order; unknown names are
        /// passed over.
        /// </summary>
        private static JObject ReadUserCaches(ServerSession session, JObject arg)
        {
            session.RequireUser();
            var caches = new JArray();
            foreach (var name in (JArray)arg["userNames"])
            {
                var other = session.Server.FindUserByName((string)name);
                if (other != null)
                {
                    caches.Add(UserCache(session.Server, other));
                }
            }
            return new JObject { ["userCaches"] = caches };
        }

        /// <summary>
        /// Another user as lists show them: name, level, the leader of the first deck as the
        /// picture, and the guild.
        /// </summary>
        public static JObject UserCache(GameServer server, ServerUser user)
        {
            var deck = user.Document.Read("deck", "0");
            var guild = GuildCalls.FindGuildOf(server, user);
            return new JObject
            {
                ["userId"] = user.Id,
                ["userName"] = Name(user),
                ["level"] = user.Document.Read("levelAndExp", "")["level"],
                ["profileImage"] = deck == null ? null : deck["leaderName"],
                ["isInGuild"] = guild != null,
                ["guildName"] = guild == null ? null : guild.Name,
                ["guildLevel"] = guild == null ? null : (JToken)guild.Level,
            };
        }

        public static string Name(ServerUser user)
        {
            return (string)user.Document.Read("account", "")["name"];
        }

        /// <summary>
        /// "PVE" or "PVP" while the user is in a duel the server started, else null.
        /// </summary>
        private static string DuelStatus(ServerUser user)
        {
            if (user.DuelKind == null)
            {
                return null;
            }
            return user.DuelKind.Contains("PVP") ? "PVP" : "PVE";
        }

        private static ServerUser FindOther(ServerSession session, JObject arg)
        {
            var other = session.Server.FindUserByName((string)arg["friendName"]);
            if (other == null)
            {
                throw new LogicException("USER_NOT_FOUND");
            }
            if (other == session.User)
            {
                throw new LogicException("SELF");
            }
            return other;
        }

        private static ServerUser RequireRelated(ServerSession session, JObject arg, string relation)
        {
            var other = FindOther(session, arg);
            if (Related(session.User, other) != relation)
            {
                throw new LogicException(relation == "friend" ? "NOT_FRIEND" : "NO_REQUEST");
            }
            return other;
        }

        /// <summary>
        /// "friend", the request's status on the user's side, or null.
        /// </summary>
        private static string Related(ServerUser user, ServerUser other)
        {
            if (user.Document.Read("friend", Name(other)) != null)
            {
                return "friend";
            }
            var request = user.Document.Read("friendRequest", Name(other));
            return request == null ? null : (string)request["status"];
        }

        private static void MakeFriends(ServerUser user, ServerUser other)
        {
            RemoveRequests(user, other);
            user.Document.Write("friend", Name(other), new JObject { ["userId"] = other.Id, ["userName"] = Name(other) });
            other.Document.Write("friend", Name(user), new JObject { ["userId"] = user.Id, ["userName"] = Name(user) });
        }

        private static void WriteRequest(ServerUser user, ServerUser other, string status)
        {
            user.Document.Write("friendRequest", Name(other), new JObject { ["userId"] = other.Id, ["userName"] = Name(other), ["status"] = status });
        }

        private static void RemoveRequests(ServerUser user, ServerUser other)
        {
            user.Document.Remove("friendRequest", Name(other));
            other.Document.Remove("friendRequest", Name(user));
        }

        private static JObject Patch(ServerUser user)
        {
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
