// Stand-in for the game's server: guilds, their members, join requests and chat with card requests (categories "Guild", "GuildChat").
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class GuildCalls
    {
        /// <summary>
        /// The guild levels (the server's master data, in its plainest form): exp to the next
        /// level (0 at the top), members allowed, and the cards a member may ask for at once by
        /// rarity.
        /// </summary>
        public static string LevelJson = @"[
            { ""level"": 1, ""exp"": 100, ""memberCount"": 20, ""cardRequest"": { ""Common"": 10, ""Uncommon"": 5, ""Rare"": 2 } },
            { ""level"": 2, ""exp"": 300, ""memberCount"": 25, ""cardRequest"": { ""Common"": 15, ""Uncommon"": 8, ""Rare"": 3, ""Epic"": 1 } },
            { ""level"": 3, ""exp"": 0, ""memberCount"": 30, ""cardRequest"": { ""Common"": 20, ""Uncommon"": 10, ""Rare"": 4, ""Epic"": 2 } }
        ]";

        /// <summary>
        /// The rarity of the cards the server hands out; a card not listed can't be asked for.
        /// </summary>
        public static string CardRarityJson = @"{
            ""WaspJanetVanDyne"": ""Common"", ""WarMachineJamesRhodes"": ""Common"", ""SquirrelGirlDoreenAlleneGreen"": ""Common"",
            ""RhinoAlekseiMikhailovichSytsevich"": ""Uncommon"", ""StarLordPeterQuill"": ""Uncommon"", ""AsgardianHerbalMedicine"": ""Uncommon"",
            ""VenomEdwardBrock"": ""Rare"", ""LokiLaufeyson"": ""Rare"", ""GhostRiderJohnathonBlaze"": ""Rare"", ""MassiveEarthquake"": ""Rare"",
            ""ThorThorOdinson"": ""Epic"", ""DoctorStrangeStephenVincentStrange"": ""Epic"",
            ""SpiderManPeterParker"": ""Legendary"", ""BlackPantherTChalla"": ""Legendary""
        }";

        public const int CreationCost = 5000;
        public static readonly TimeSpan CardRequestTime = TimeSpan.FromHours(6);
        public const int ExpPerSupport = 10;
        public const int GoldPerSupport = 50;
        const int RecommendCount = 10;

        static readonly string[] Grades = { "Member", "Elder", "CoLeader", "Leader" };

        public class Member
        {
            public long UserId;
            public string Grade;
            public int SupportPoint;
            public Timestamp LastSeen;
        }

        public class JoinRequest
        {
            public long UserId;
            public string Introduce;
        }

        /// <summary>
        /// One guild as the server keeps it.
        /// </summary>
        public class Guild
        {
            public long Id;
            public string Name;
            public int Level = 1;
            public int Exp;
            public int WeeklySupport;
            public JObject Option;
            public List<Member> Members = new List<Member>();
            public List<JoinRequest> JoinRequests = new List<JoinRequest>();
            public List<JObject> Chat = new List<JObject>();
        }

        private class GuildStore
        {
            public long LastGuildId;
            public List<Guild> Guilds = new List<Guild>();
        }

        private static readonly Dictionary<GameServer, GuildStore> stores = new Dictionary<GameServer, GuildStore>();

        public static void Register(GameServer server)
        {
            stores[server] = new GuildStore();
            server.Handle("Guild", "ReadMyGuild", ReadMyGuild);
            server.Handle("Guild", "Create", Create);
            server.Handle("Guild", "Search", Search);
            server.Handle("Guild", "Apply", Apply);
            server.Handle("Guild", "Leave", Leave);
            server.Handle("Guild", "Disband", Disband);
            server.Handle("Guild", "AnswerJoin", AnswerJoin);
            server.Handle("Guild", "ChangeOption", ChangeOption);
            server.Handle("Guild", "ChangeGrade", ChangeGrade);
            server.Handle("Guild", "Kick", Kick);
            server.Handle("GuildChat", "Read", Read);
            server.Handle("GuildChat", "Post", Post);
            server.Handle("GuildChat", "RequestCard", RequestCard);
            server.Handle("GuildChat", "SupportCard", SupportCard);
            server.Handle("Testing", "EnforceSetGuildLevelAndExp", EnforceSetLevelAndExp);
            server.Handle("Testing", "AddGuildExp", AddExp);
            server.Handle("Testing", "ForceDummyUserJoinGuild", DummyUserJoin);
            server.Handle("Testing", "ForceRemoveCardRequest", RemoveCardRequest);
        }

        /// <summary>
        /// The guild the user is a member of, or null.
        /// </summary>
        public static Guild FindGuildOf(GameServer server, ServerUser user)
        {
            return stores[server].Guilds.FirstOrDefault(guild => guild.Members.Any(member => member.UserId == user.Id));
        }

        /// <summary>
        /// {} -> {guild}: the user's guild, null outside one.
        /// </summary>
        private static JObject ReadMyGuild(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = FindGuildOf(session.Server, user);
            return new JObject { ["guild"] = guild == null ? null : Info(session.Server, guild, user) };
        }

        /// <summary>
        /// {guildName, option} -> {userPatch, guild}: a new guild led by the user, for
        /// CreationCost gold (ALREADY_IN_GUILD, INVALID_NAME, NAME_TAKEN, NOT_ENOUGH_GOLD).
        /// </summary>
        private static JObject Create(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var store = stores[session.Server];
            var name = (string)arg["guildName"];
            if (FindGuildOf(session.Server, user) != null)
            {
                throw new LogicException("ALREADY_IN_GUILD");
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new LogicException("INVALID_NAME");
            }
            if (store.Guilds.Any(guild => guild.Name == name))
            {
                throw new LogicException("NAME_TAKEN");
            }
            var gold = user.Document.Read("money", "Gold");
            if (gold == null || (int)gold["free"] < CreationCost)
            {
                throw new LogicException("NOT_ENOUGH_GOLD");
            }
            gold["free"] = (int)gold["free"] - CreationCost;
            user.Document.Write("money", "Gold", gold);

            var created = new Guild { Id = ++store.LastGuildId, Name = name, Option = (JObject)arg["option"] };
            created.Members.Add(new Member { UserId = user.Id, Grade = "Leader", LastSeen = ServerClock.Now });
            store.Guilds.Add(created);
            AddNotice(created, "RoomCreated");
            return new JObject
            {
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["guild"] = Info(session.Server, created, user),
            };
        }

        /// <summary>
        /// {guildName} -> {guilds}: the guilds whose name holds it; an empty name gives guilds
        /// with room that take applications.
        /// </summary>
        private static JObject Search(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var name = (string)arg["guildName"];
            IEnumerable<Guild> found = stores[session.Server].Guilds;
            if (string.IsNullOrEmpty(name))
            {
                found = found.Where(guild => (string)guild.Option["openType"] != "InviteOnly" && guild.Members.Count < MemberCount(guild)).Take(RecommendCount);
            }
            else
            {
                found = found.Where(guild => guild.Name.Contains(name));
            }
            return new JObject { ["guilds"] = new JArray(found.Select(guild => Info(session.Server, guild, user))) };
        }

        /// <summary>
        /// {guildId, introduce} -> {guild}: joins a public guild at once, asks a private one
        /// (guild null then). NO_GUILD, ALREADY_IN_GUILD, INVITE_ONLY, GUILD_FULL, LEVEL_LIMIT,
        /// ALREADY_APPLIED.
        /// </summary>
        private static JObject Apply(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = stores[session.Server].Guilds.FirstOrDefault(g => g.Id == (long)arg["guildId"]);
            if (guild == null)
            {
                throw new LogicException("NO_GUILD");
            }
            if (FindGuildOf(session.Server, user) != null)
            {
                throw new LogicException("ALREADY_IN_GUILD");
            }
            var openType = (string)guild.Option["openType"];
            if (openType == "InviteOnly")
            {
                throw new LogicException("INVITE_ONLY");
            }
            if (guild.Members.Count >= MemberCount(guild))
            {
                throw new LogicException("GUILD_FULL");
            }
            var level = UserLevel(user);
            if ((string)guild.Option["limitType"] == "Level" && (level < (int)guild.Option["minLimitLevel"] || level > (int)guild.Option["maxLimitLevel"]))
            {
                throw new LogicException("LEVEL_LIMIT");
            }
            if (openType == "Public")
            {
                Join(guild, user);
                return new JObject { ["guild"] = Info(session.Server, guild, user) };
            }
            if (guild.JoinRequests.Any(request => request.UserId == user.Id))
            {
                throw new LogicException("ALREADY_APPLIED");
            }
            guild.JoinRequests.Add(new JoinRequest { UserId = user.Id, Introduce = (string)arg["introduce"] });
            return new JObject { ["guild"] = null };
        }

        /// <summary>
        /// {} -> {userPatch}: the user leaves; the leader can't (LEADER_CANNOT_LEAVE).
        /// </summary>
        private static JObject Leave(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = RequireGuild(session);
            var member = guild.Members.First(m => m.UserId == user.Id);
            if (member.Grade == "Leader")
            {
                throw new LogicException("LEADER_CANNOT_LEAVE");
            }
            guild.Members.Remove(member);
            AddNotice(guild, "Quit", FriendCalls.Name(user));
            user.Document.Remove("cardRequest", "");
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {} -> {userPatch}: the leader ends the guild (NOT_ALLOWED).
        /// </summary>
        private static JObject Disband(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = RequireGrade(session, "Leader");
            foreach (var member in guild.Members)
            {
                var other = session.Server.Users.FirstOrDefault(u => u.Id == member.UserId);
                if (other != null)
                {
                    other.Document.Remove("cardRequest", "");
                }
            }
            stores[session.Server].Guilds.Remove(guild);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {userName, accept} -> {guild}: a manager takes or turns down a join request
        /// (NOT_ALLOWED, NO_REQUEST, GUILD_FULL; a taken one already elsewhere is dropped).
        /// </summary>
        private static JObject AnswerJoin(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = RequireGrade(session, "CoLeader");
            var other = session.Server.FindUserByName((string)arg["userName"]);
            var request = other == null ? null : guild.JoinRequests.FirstOrDefault(r => r.UserId == other.Id);
            if (request == null)
            {
                throw new LogicException("NO_REQUEST");
            }
            if ((bool)arg["accept"] && FindGuildOf(session.Server, other) == null)
            {
                if (guild.Members.Count >= MemberCount(guild))
                {
                    throw new LogicException("GUILD_FULL");
                }
                Join(guild, other);
            }
            guild.JoinRequests.Remove(request);
            return new JObject { ["guild"] = Info(session.Server, guild, user) };
        }

        /// <summary>
        /// {option} -> {guild}: a manager's new settings (NOT_ALLOWED).
        /// </summary>
        private static JObject ChangeOption(ServerSession session, JObject arg)
        {
            var guild = RequireGrade(session, "CoLeader");
            guild.Option = (JObject)arg["option"];
            return new JObject { ["guild"] = Info(session.Server, guild, session.User) };
        }

        /// <summary>
        /// {userName, grade} -> {guild}: a member's new grade, below the one who gives it; the
        /// leader handing on "Leader" becomes a co-leader (NOT_ALLOWED, NOT_MEMBER, INVALID_GRADE).
        /// </summary>
        private static JObject ChangeGrade(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = RequireGrade(session, "CoLeader");
            var me = guild.Members.First(m => m.UserId == user.Id);
            var member = FindMember(session, guild, (string)arg["userName"]);
            var grade = (string)arg["grade"];
            if (Array.IndexOf(Grades, grade) < 0)
            {
                throw new LogicException("INVALID_GRADE");
            }
            var mine = Array.IndexOf(Grades, me.Grade);
            if (Array.IndexOf(Grades, member.Grade) >= mine || (Array.IndexOf(Grades, grade) >= mine && me.Grade != "Leader"))
            {
                throw new LogicException("NOT_ALLOWED");
            }
            if (grade == "Leader")
            {
                me.Grade = "CoLeader";
            }
            member.Grade = grade;
            AddNotice(guild, grade, FriendCalls.Name(session.Server.Users.First(u => u.Id == member.UserId)));
            return new JObject { ["guild"] = Info(session.Server, guild, user) };
        }

        /// <summary>
        /// {userName} -> {guild}: a manager puts out a member of a lower grade (NOT_ALLOWED,
        /// NOT_MEMBER).
        /// </summary>
        private static JObject Kick(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = RequireGrade(session, "CoLeader");
            var me = guild.Members.First(m => m.UserId == user.Id);
            var member = FindMember(session, guild, (string)arg["userName"]);
            if (Array.IndexOf(Grades, member.Grade) >= Array.IndexOf(Grades, me.Grade))
            {
                throw new LogicException("NOT_ALLOWED");
            }
            guild.Members.Remove(member);
            AddNotice(guild, "Kick", (string)arg["userName"]);
            return new JObject { ["guild"] = Info(session.Server, guild, user) };
        }

        /// <summary>
        /// {count} -> {userPatch, chats}: the guild's last count lines, oldest first, card
        /// requests as they stand; the patch brings the cards other members gave.
        /// </summary>
        private static JObject Read(ServerSession session, JObject arg)
        {
            var guild = RequireGuild(session);
            var count = Math.Max(0, (int)arg["count"]);
            return new JObject
            {
                ["userPatch"] = JObject.FromObject(session.User.Document.TakePatch()),
                ["chats"] = new JArray(guild.Chat.Skip(Math.Max(0, guild.Chat.Count - count)).Select(chat => chat.DeepClone())),
            };
        }

        /// <summary>
        /// {text} -> {chat}: the user's line in the guild's chat (EMPTY_TEXT).
        /// </summary>
        private static JObject Post(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = RequireGuild(session);
            var text = (string)arg["text"];
            if (string.IsNullOrEmpty(text))
            {
                throw new LogicException("EMPTY_TEXT");
            }
            var chat = AddChat(guild, "Chat", session.Server, user);
            chat["text"] = text;
            return new JObject { ["chat"] = chat.DeepClone() };
        }

        /// <summary>
        /// {cardName} -> {userPatch, chat}: asks the guild for copies of a card the user holds,
        /// as many as the guild's level allows for its rarity, for CardRequestTime (NO_CARD,
        /// RARITY_NOT_REQUESTABLE, ALREADY_REQUESTED while the last one runs).
        /// </summary>
        private static JObject RequestCard(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = RequireGuild(session);
            var cardName = (string)arg["cardName"];
            var request = user.Document.Read("cardRequest", "");
            if (request != null && ServerClock.Now.RawValue < (long)request["expire"])
            {
                throw new LogicException("ALREADY_REQUESTED");
            }
            if (user.Document.Read("card", cardName) == null)
            {
                throw new LogicException("NO_CARD");
            }
            var maxCount = (int?)LevelData(guild.Level)["cardRequest"][Rarity(cardName)] ?? 0;
            if (maxCount == 0)
            {
                throw new LogicException("RARITY_NOT_REQUESTABLE");
            }
            var expire = ServerClock.Now + CardRequestTime;
            var chat = AddChat(guild, "RequestCard", session.Server, user);
            chat["cardName"] = cardName;
            chat["count"] = 0;
            chat["maxCount"] = maxCount;
            chat["expire"] = expire.RawValue;
            chat["supporters"] = new JArray();
            user.Document.Write("cardRequest", "", new JObject { ["cardName"] = cardName, ["chatIndex"] = chat["chatIndex"], ["expire"] = expire.RawValue });
            return new JObject
            {
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["chat"] = chat.DeepClone(),
            };
        }

        /// <summary>
        /// {userId, chatIndex, cardName} -> {userPatch, chat}: gives a spare copy of the card to
        /// the member who asked; the giver gets gold, the guild exp. NO_REQUEST, SELF, EXPIRED,
        /// FULL, NO_SPARE_CARD.
        /// </summary>
        private static JObject SupportCard(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var guild = RequireGuild(session);
            var chat = guild.Chat.FirstOrDefault(c => (long)c["chatIndex"] == (long)arg["chatIndex"] && (string)c["type"] == "RequestCard");
            if (chat == null || (long)chat["userId"] != (long)arg["userId"] || (string)chat["cardName"] != (string)arg["cardName"])
            {
                throw new LogicException("NO_REQUEST");
            }
            if ((long)chat["userId"] == user.Id)
            {
                throw new LogicException("SELF");
            }
            if (ServerClock.Now.RawValue >= (long)chat["expire"])
            {
                throw new LogicException("EXPIRED");
            }
            if ((int)chat["count"] >= (int)chat["maxCount"])
            {
                throw new LogicException("FULL");
            }
            var cardName = (string)chat["cardName"];
            var card = user.Document.Read("card", cardName);
            if (card == null || (int)card["extra"] < 1)
            {
                throw new LogicException("NO_SPARE_CARD");
            }
            card["extra"] = (int)card["extra"] - 1;
            card["lastUpdatedAt"] = ServerClock.Now.RawValue;
            user.Document.Write("card", cardName, card);
            AccountCalls.Give(user, new JArray { "Money", "Gold", GoldPerSupport });

            var requester = session.Server.Users.FirstOrDefault(u => u.Id == (long)chat["userId"]);
            if (requester != null)
            {
                AccountCalls.Give(requester, new JArray { "Card", cardName, 1 });
            }
            chat["count"] = (int)chat["count"] + 1;
            ((JArray)chat["supporters"]).Add(user.Id);
            var member = guild.Members.First(m => m.UserId == user.Id);
            member.SupportPoint++;
            guild.WeeklySupport++;
            GainExp(guild, ExpPerSupport);
            return new JObject
            {
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["chat"] = chat.DeepClone(),
            };
        }

        /// <summary>
        /// {level, exp} -> {userPatch}: the user's guild is at the level with the exp in it
        /// (INVALID_LEVEL).
        /// </summary>
        private static JObject EnforceSetLevelAndExp(ServerSession session, JObject arg)
        {
            var guild = RequireGuild(session);
            var level = (int)arg["level"];
            if (!JArray.Parse(LevelJson).Any(data => (int)data["level"] == level) || (int)arg["exp"] < 0)
            {
                throw new LogicException("INVALID_LEVEL");
            }
            guild.Level = level;
            guild.Exp = (int)arg["exp"];
            return new JObject { ["userPatch"] = JObject.FromObject(session.User.Document.TakePatch()) };
        }

        /// <summary>
        /// {exp} -> {userPatch}: the user's guild gains the exp, rising in level with it.
        /// </summary>
        private static JObject AddExp(ServerSession session, JObject arg)
        {
            GainExp(RequireGuild(session), (int)arg["exp"]);
            return new JObject { ["userPatch"] = JObject.FromObject(session.User.Document.TakePatch()) };
        }

        /// <summary>
        /// {count} -> {userPatch}: that many new users join the user's guild, as long as it has
        /// room (GUILD_FULL).
        /// </summary>
        private static JObject DummyUserJoin(ServerSession session, JObject arg)
        {
            var guild = RequireGuild(session);
            for (var i = 0; i < (int)arg["count"]; i++)
            {
                if (guild.Members.Count >= MemberCount(guild))
                {
                    throw new LogicException("GUILD_FULL");
                }
                Join(guild, session.Server.CreateUser("Dummy" + (session.Server.Users.Count() + 1)));
            }
            return new JObject { ["userPatch"] = JObject.FromObject(session.User.Document.TakePatch()) };
        }

        /// <summary>
        /// {} -> {userPatch}: the user's card request ends now; the user may ask again.
        /// </summary>
        private static JObject RemoveCardRequest(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var request = user.Document.Read("cardRequest", "");
            var guild = FindGuildOf(session.Server, user);
            if (request != null && guild != null)
            {
                var chat = guild.Chat.FirstOrDefault(c => (long)c["chatIndex"] == (long)request["chatIndex"]);
                if (chat != null)
                {
                    chat["expire"] = ServerClock.Now.RawValue;
                }
            }
            user.Document.Remove("cardRequest", "");
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        private static void Join(Guild guild, ServerUser user)
        {
            guild.Members.Add(new Member { UserId = user.Id, Grade = "Member", LastSeen = ServerClock.Now });
            guild.JoinRequests.RemoveAll(request => request.UserId == user.Id);
            AddNotice(guild, "Join", FriendCalls.Name(user));
        }

        private static void GainExp(Guild guild, int exp)
        {
            guild.Exp += exp;
            var next = (int)LevelData(guild.Level)["exp"];
            while (next > 0 && guild.Exp >= next)
            {
                guild.Exp -= next;
                guild.Level++;
                AddNotice(guild, "LevelUp", guild.Level.ToString());
                next = (int)LevelData(guild.Level)["exp"];
            }
        }

        private static JObject AddChat(Guild guild, string type, GameServer server, ServerUser user)
        {
            var chat = new JObject
            {
                ["chatIndex"] = guild.Chat.Count == 0 ? 1 : (long)guild.Chat[guild.Chat.Count - 1]["chatIndex"] + 1,
                ["type"] = type,
                ["time"] = ServerClock.Now.RawValue,
            };
            if (user != null)
            {
                var deck = user.Document.Read("deck", "0");
                chat["userId"] = user.Id;
                chat["userName"] = FriendCalls.Name(user);
                chat["leaderName"] = deck == null ? null : deck["leaderName"];
                var member = guild.Members.FirstOrDefault(m => m.UserId == user.Id);
                if (member != null)
                {
                    member.LastSeen = ServerClock.Now;
                }
            }
            guild.Chat.Add(chat);
            return chat;
        }

        private static void AddNotice(Guild guild, string noticeType, params string[] noticeParams)
        {
            var chat = AddChat(guild, "Notice", null, null);
            chat["noticeType"] = noticeType;
            chat["noticeParams"] = new JArray(noticeParams);
        }

        private static Guild RequireGuild(ServerSession session)
        {
            var guild = FindGuildOf(session.Server, session.RequireUser());
            if (guild == null)
            {
                throw new LogicException("NOT_IN_GUILD");
            }
            return guild;
        }

        /// <summary>
        /// The user's guild, where the user holds at least the grade.
        /// </summary>
        private static Guild RequireGrade(ServerSession session, string grade)
        {
            var guild = RequireGuild(session);
            var me = guild.Members.First(m => m.UserId == session.User.Id);
            if (Array.IndexOf(Grades, me.Grade) < Array.IndexOf(Grades, grade))
            {
                throw new LogicException("NOT_ALLOWED");
            }
            return guild;
        }

        private static Member FindMember(ServerSession session, Guild guild, string name)
        {
            var other = session.Server.FindUserByName(name);
            var member = other == null ? null : guild.Members.FirstOrDefault(m => m.UserId == other.Id);
            if (member == null)
            {
                throw new LogicException("NOT_MEMBER");
            }
            return member;
        }

        private static JObject LevelData(int level)
        {
            return JArray.Parse(LevelJson).Cast<JObject>().First(data => (int)data["level"] == level);
        }

        private static int MemberCount(Guild guild)
        {
            return (int)LevelData(guild.Level)["memberCount"];
        }

        private static int UserLevel(ServerUser user)
        {
            return (int)user.Document.Read("levelAndExp", "")["level"];
        }

        private static string Rarity(string cardName)
        {
            return (string)JObject.Parse(CardRarityJson)[cardName] ?? "Legendary";
        }

        /// <summary>
        /// The guild as the user sees it: the join requests only for its managers.
        /// </summary>
        private static JObject Info(GameServer server, Guild guild, ServerUser viewer)
        {
            var manager = guild.Members.Any(m => m.UserId == viewer.Id && Array.IndexOf(Grades, m.Grade) >= Array.IndexOf(Grades, "CoLeader"));
            var members = new JArray();
            foreach (var member in guild.Members)
            {
                var user = server.Users.FirstOrDefault(u => u.Id == member.UserId);
                if (user == null)
                {
                    continue;
                }
                var online = server.IsOnline(user);
                members.Add(new JObject
                {
                    ["userId"] = user.Id,
                    ["userName"] = FriendCalls.Name(user),
                    ["leaderName"] = FriendCalls.UserCache(server, user)["profileImage"],
                    ["level"] = UserLevel(user),
                    ["grade"] = member.Grade,
                    ["isOnline"] = online,
                    ["supportPoint"] = member.SupportPoint,
                    ["lastLogoutTime"] = online ? null : (JToken)member.LastSeen.RawValue,
                });
            }
            var requests = new JArray();
            if (manager)
            {
                foreach (var request in guild.JoinRequests)
                {
                    var user = server.Users.FirstOrDefault(u => u.Id == request.UserId);
                    if (user != null)
                    {
                        requests.Add(new JObject
                        {
                            ["userId"] = user.Id,
                            ["userName"] = FriendCalls.Name(user),
                            ["leaderName"] = FriendCalls.UserCache(server, user)["profileImage"],
                            ["level"] = UserLevel(user),
                            ["introduce"] = request.Introduce,
                        });
                    }
                }
            }
            return new JObject
            {
                ["guildId"] = guild.Id,
                ["name"] = guild.Name,
                ["level"] = guild.Level,
                ["exp"] = guild.Exp,
                ["maxExp"] = LevelData(guild.Level)["exp"],
                ["maxMember"] = MemberCount(guild),
                ["weeklySupport"] = guild.WeeklySupport,
                ["option"] = guild.Option.DeepClone(),
                ["members"] = members,
                ["joinRequests"] = requests,
            };
        }
    }
}
