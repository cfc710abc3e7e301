// Stand-in for the game's server: the PVP rooms (category "PVPRoom"), each running one duel with the program's own engine (RoomDuel) from the deal to the result.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    /// <summary>
    /// A room: its mode (the queue that made it, or "Challenge"), its duel, and by side (Player1,
    /// Player2) the user whose client plays it (null for none) and whether the room plays that
    /// side itself, with the engine's AI, standing for a second client that isn't connected.
    /// </summary>
    public class PVPRoom
    {
        public string Mode;
        public RoomDuel Duel;
        internal ServerUser[] Users;
        internal bool[] PlayedByRoom;
        internal bool Settled;

        public int SideOf(ServerUser user)
        {
            return System.Array.IndexOf(Users, user);
        }
    }

    public static class PVPRooms
    {
        /// <summary>
        /// The products of a random PVP's win and loss mails, which its result screen shows.
        /// </summary>
        private static readonly string RandomPVPRewards = @"{ ""win"": [ [ ""Money"", ""Gold"", 100 ], [ ""Exp"", ""Exp"", 20 ] ], ""lose"": [ [ ""Money"", ""Gold"", 20 ] ] }";

        /// <summary>
        /// Per server, the room of each user taking part: kept after its duel has ended, until
        /// the user's client reports the finish (where it does) or the user's next room.
        /// </summary>
        private static readonly Dictionary<GameServer, Dictionary<ServerUser, PVPRoom>> rooms = new Dictionary<GameServer, Dictionary<ServerUser, PVPRoom>>();

        public static void Register(GameServer server)
        {
            server.Handle("PVPRoom", "ExecuteAction", ExecuteAction);
            server.Handle("PVPRoom", "BeginPlayerTurn", BeginPlayerTurn);
        }

        private static Dictionary<ServerUser, PVPRoom> Of(GameServer server)
        {
            Dictionary<ServerUser, PVPRoom> byUser;
            if (!rooms.TryGetValue(server, out byUser))
            {
                byUser = new Dictionary<ServerUser, PVPRoom>();
                rooms.Add(server, byUser);
            }
            return byUser;
        }

        /// <summary>
        /// Makes a room and deals its duel (RoomDuel.Deal) from the sides' decks (client
        /// DeckInfos); returns the duel as its clients take it up. In a duel between players the
        /// room plays each side whose user isn't connected, and that side is ready at once. Its
        /// users are in a duel ("PVP", or the mode) until it ends; a ranked or ranking arena duel
        /// is their last arena play (lastPlayTime.arena), a lab arena duel their last lab arena
        /// play (lastPlayTime.labArena).
        /// </summary>
        public static string Open(GameServer server, string mode, string duelType, ServerUser[] users, JObject[] decks, int[] levels, string[] aiModes)
        {
            var room = new PVPRoom { Mode = mode, Users = users, Duel = RoomDuel.Deal(duelType, decks, levels, aiModes), PlayedByRoom = new bool[2] };
            for (int side = 0; side < 2; side++)
            {
                room.PlayedByRoom[side] = room.Duel.IsPvp && !server.IsOnline(users[side]);
                if (room.PlayedByRoom[side])
                {
                    room.Duel.Ready(side);
                }
                if (users[side] != null)
                {
                    Of(server)[users[side]] = room;
                    users[side].DuelKind = room.Duel.IsPvp ? "PVP" : mode;
                    if (mode == "RankingPVP" || mode == "RankingArena" || mode == "LabArena")
                    {
                        var lastPlayTime = users[side].Document.Read("lastPlayTime", "") ?? new JObject();
                        lastPlayTime[mode == "LabArena" ? "labArena" : "arena"] = ServerClock.Now.RawValue;
                        users[side].Document.Write("lastPlayTime", "", lastPlayTime);
                    }
                }
            }
            return room.Duel.Serialize();
        }

        public static int LevelOf(ServerUser user)
        {
            return (int)user.Document.Read("levelAndExp", "")["level"];
        }

        /// <summary>
        /// The user's room whose duel has ended, taken out: the user's client reports the finish
        /// (NOT_IN_DUEL without one).
        /// </summary>
        public static PVPRoom TakeEnded(GameServer server, ServerUser user, string mode)
        {
            PVPRoom room;
            if (!Of(server).TryGetValue(user, out room) || room.Mode != mode || !room.Duel.IsEnded)
            {
                throw new LogicException("NOT_IN_DUEL");
            }
            Of(server).Remove(user);
            return room;
        }

        /// <summary>
        /// {finishRecord} -> {userPatch}: the user's client reports the finish of the mode's duel,
        /// whose result the room has counted already (Settle).
        /// </summary>
        public static JObject Finish(ServerSession session, string mode)
        {
            var user = session.RequireUser();
            TakeEnded(session.Server, user, mode);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        private static PVPRoom RoomOf(ServerSession session)
        {
            PVPRoom room;
            if (!Of(session.Server).TryGetValue(session.RequireUser(), out room))
            {
                throw new LogicException("NOT_IN_ROOM");
            }
            return room;
        }

        /// <summary>
        /// {actionName, actionData} -> {executions, userPatch}: runs the action on the room's
        /// duel (INVALID_ACTION when the engine refuses it); in a duel between players the phases
        /// that follow it by themselves too. The other client gets the executions in a Duel
        /// inbox message.
        /// </summary>
        private static JObject ExecuteAction(ServerSession session, JObject arg)
        {
            var room = RoomOf(session);
            var executions = room.Duel.Execute((string)arg["actionName"], (string)arg["actionData"]);
            if (room.Duel.IsPvp)
            {
                executions.Merge(room.Duel.EndAutoPhases());
            }
            Tell(session.Server, room, executions, session.User);
            Settle(session.Server, room);
            return new JObject
            {
                ["executions"] = executions,
                ["userPatch"] = JObject.FromObject(session.User.Document.TakePatch()),
            };
        }

        /// <summary>
        /// {turn} -> {userPatch}: a client shows the main phase of the turn. When it is the main
        /// phase of a side the room plays, the room plays it now; its clients get each action in
        /// a Duel inbox message.
        /// </summary>
        private static JObject BeginPlayerTurn(ServerSession session, JObject arg)
        {
            var room = RoomOf(session);
            for (int side = 0; side < 2; side++)
            {
                if (room.PlayedByRoom[side] && room.Duel.Turn == (int)arg["turn"] && room.Duel.IsMainPhaseOf(side))
                {
                    foreach (var executions in room.Duel.PlayMainPhase(side))
                    {
                        Tell(session.Server, room, executions, null);
                    }
                }
            }
            Settle(session.Server, room);
            return new JObject { ["userPatch"] = JObject.FromObject(session.User.Document.TakePatch()) };
        }

        /// <summary>
        /// The executions, as a Duel inbox message, to the clients of the room but the sender's.
        /// </summary>
        private static void Tell(GameServer server, PVPRoom room, JArray executions, ServerUser sender)
        {
            for (int side = 0; side < 2; side++)
            {
                if (room.Users[side] != null && room.Users[side] != sender && !room.PlayedByRoom[side])
                {
                    server.Push(room.Users[side], new JObject
                    {
                        ["inbox"] = new JObject { ["type"] = "Duel", ["message"] = executions.ToString(Formatting.None) },
                    });
                }
            }
        }

        /// <summary>
        /// Once the duel has ended, the results the clients don't report are counted, for each
        /// user: random PVP gives its win or loss mail (args: the opponent's name), ranked PVP
        /// counts in the ranked record, the ranking arena in its season's, and a win of either
        /// pays the ranked tier's win reward. The lab arena and the challenge count theirs when
        /// the client reports the finish.
        /// </summary>
        private static void Settle(GameServer server, PVPRoom room)
        {
            if (room.Settled || !room.Duel.IsEnded)
            {
                return;
            }
            room.Settled = true;
            for (int side = 0; side < 2; side++)
            {
                var user = room.Users[side];
                if (user != null)
                {
                    user.DuelKind = null;
                }
                bool conceded;
                var win = room.Duel.IsWinner(side, out conceded);
                switch (room.Mode)
                {
                    case "InstantPVP":
                        var opponent = FriendCalls.Name(room.Users[1 - side]);
                        MailCalls.Send(user, win ? "RANDOM_PVP_WIN_REWARD" : "RANDOM_PVP_LOSE_REWARD", new[] { opponent },
                            (JArray)JObject.Parse(RandomPVPRewards)[win ? "win" : "lose"], true);
                        break;
                    case "RankingPVP":
                        PayRankedWin(user, win, room.Users[1 - side]);
                        RankingPVPCalls.Count(user, win);
                        break;
                    case "RankingArena":
                        PayRankedWin(user, win, room.Users[1 - side]);
                        PVPSeasons.CountScore(user, "rankingArena", win);
                        break;
                }
            }
        }

        /// <summary>
        /// A ranked win pays the reward that the user's ranked tier names (the client's tables:
        /// PVPTierData.WinRewardName, its RewardData row) as a delivered RANKING_PVP_WIN_REWARD
        /// mail (args: the opponent's name), which the result screen plays.
        /// </summary>
        private static void PayRankedWin(ServerUser user, bool win, ServerUser opponent)
        {
            if (win)
            {
                var record = user.Document.Read("seasonRecord", PVPSeasons.RankingPVP);
                var tier = RoomDuel.DB("PVPTierDataRepository").Find(record == null ? PVPSeasons.PVPTiers[0] : (string)record["tier"]);
                MailCalls.Send(user, "RANKING_PVP_WIN_REWARD", new[] { FriendCalls.Name(opponent) }, Reward((string)tier.WinRewardName), true);
            }
        }

        /// <summary>
        /// The products ([type, name, count]) of the client's RewardData row, as the client lists
        /// them (RewardData.ToAvailableList).
        /// </summary>
        public static JArray Reward(string rewardName)
        {
            var products = new JArray();
            foreach (var product in RoomDuel.DB("RewardDataRepository").GetAvilableRewardList(rewardName))
            {
                products.Add(new JArray(product.Type.ToString(), product.Name, product.Count));
            }
            return products;
        }
    }
}
