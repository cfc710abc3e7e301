// Stand-in for the game's server: the matchmaking queues of the PVP modes and the inbox messages that tell the players.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    /// <summary>
    /// Per server, one queue per mode: Wait puts the user in line with a deck; two users in line
    /// are matched at once and both told (inbox "MATCH_FOUND"); once both have confirmed, the room
    /// is made (PVPRooms) and both get its players and its duel (inbox "MATCH_COMPLETE" with
    /// roomInfo and "duel", the serialized duel the client's DuelFactory resumes). Cancel leaves
    /// the line, not a match.
    /// </summary>
    public static class PVPQueues
    {
        private class Entry
        {
            public ServerUser User;
            public JObject Deck;
            public JObject Record;
        }

        private class Match
        {
            public string Queue;
            public Entry A;
            public Entry B;
            public readonly HashSet<ServerUser> Confirmed = new HashSet<ServerUser>();
        }

        private class State
        {
            public readonly Dictionary<string, List<Entry>> Lines = new Dictionary<string, List<Entry>>();
            public readonly List<Match> Matches = new List<Match>();
        }

        private static readonly Dictionary<GameServer, State> states = new Dictionary<GameServer, State>();

        /// <summary>
        /// The inbox message types of the queues (the client's InboxType).
        /// </summary>
        private static readonly Dictionary<string, string> inboxTypes = new Dictionary<string, string>
        {
            { "InstantPVP", "PVPMatch" },
            { "RankingPVP", "RankingPVPMatch" },
            { "RankingArena", "RankingPVPMatch" },
            { "LabArena", "LabArena" },
        };

        /// <summary>
        /// The duel type of each queue's rooms (the client's DuelType).
        /// </summary>
        private static readonly Dictionary<string, string> duelTypes = new Dictionary<string, string>
        {
            { "InstantPVP", "RandomPVP" },
            { "RankingPVP", "RankingPVP" },
            { "RankingArena", "RankingPVP" },
            { "LabArena", "LabArena" },
        };

        private static State Of(GameServer server)
        {
            State state;
            if (!states.TryGetValue(server, out state))
            {
                state = new State();
                states.Add(server, state);
            }
            return state;
        }

        /// <summary>
        /// Whether the user is in this queue's line or in a match of it not yet made into a room.
        /// </summary>
        public static bool IsInQueue(GameServer server, ServerUser user, string queue)
        {
            var state = Of(server);
            List<Entry> line;
            return (state.Lines.TryGetValue(queue, out line) && line.Any(entry => entry.User == user))
                || state.Matches.Any(match => match.Queue == queue && (match.A.User == user || match.B.User == user));
        }

        /// <summary>
        /// Puts the user in line with the deck (a client DeckInfo) and the record the room shows
        /// (null for none); pairs the line's first two.
        /// </summary>
        public static void Wait(GameServer server, ServerUser user, string queue, JObject deck, JObject record)
        {
            var state = Of(server);
            if (state.Lines.Values.Any(line => line.Any(entry => entry.User == user))
                || state.Matches.Any(match => match.A.User == user || match.B.User == user))
            {
                throw new LogicException("ALREADY_IN_QUEUE");
            }

            List<Entry> waiting;
            if (!state.Lines.TryGetValue(queue, out waiting))
            {
                waiting = new List<Entry>();
                state.Lines.Add(queue, waiting);
            }
            waiting.Add(new Entry { User = user, Deck = deck, Record = record });

            if (waiting.Count >= 2)
            {
                var match = new Match { Queue = queue, A = waiting[0], B = waiting[1] };
                waiting.RemoveRange(0, 2);
                state.Matches.Add(match);
                var notice = new JObject { ["notify"] = "MATCH_FOUND" };
                Notify(server, match.A.User, queue, notice);
                Notify(server, match.B.User, queue, notice);
            }
        }

        /// <summary>
        /// Takes the user out of the line (if there); a user already matched can't leave
        /// (ALREADY_MATCHED).
        /// </summary>
        public static void Cancel(GameServer server, ServerUser user, string queue)
        {
            var state = Of(server);
            if (state.Matches.Any(match => match.Queue == queue && (match.A.User == user || match.B.User == user)))
            {
                throw new LogicException("ALREADY_MATCHED");
            }
            List<Entry> line;
            if (state.Lines.TryGetValue(queue, out line))
            {
                line.RemoveAll(entry => entry.User == user);
            }
        }

        /// <summary>
        /// The user accepts the match; when both have, the room is made: player A (Player1) is the
        /// one who waited first.
        /// </summary>
        public static void Confirm(GameServer server, ServerUser user, string queue)
        {
            var state = Of(server);
            var match = state.Matches.FirstOrDefault(m => m.Queue == queue && (m.A.User == user || m.B.User == user));
            if (match == null)
            {
                throw new LogicException("NOT_MATCHED");
            }
            match.Confirmed.Add(user);
            if (match.Confirmed.Count < 2)
            {
                return;
            }

            state.Matches.Remove(match);
            var notice = new JObject
            {
                ["notify"] = "MATCH_COMPLETE",
                ["roomInfo"] = new JObject
                {
                    ["playerA"] = Player(match.A),
                    ["playerB"] = Player(match.B),
                },
                ["duel"] = PVPRooms.Open(server, queue, duelTypes[queue], new[] { match.A.User, match.B.User },
                    new[] { match.A.Deck, match.B.Deck }, new[] { PVPRooms.LevelOf(match.A.User), PVPRooms.LevelOf(match.B.User) },
                    new[] { "Disable", "Disable" }),
            };
            Notify(server, match.A.User, queue, notice);
            Notify(server, match.B.User, queue, notice);
        }

        private static JObject Player(Entry entry)
        {
            return new JObject
            {
                ["userId"] = entry.User.Id,
                ["userName"] = FriendCalls.Name(entry.User),
                ["userLevel"] = entry.User.Document.Read("levelAndExp", "")["level"],
                ["deckInfo"] = entry.Deck,
                ["record"] = entry.Record,
            };
        }

        private static void Notify(GameServer server, ServerUser user, string queue, JObject notice)
        {
            server.Push(user, new JObject
            {
                ["inbox"] = new JObject
                {
                    ["type"] = inboxTypes[queue],
                    ["message"] = notice.ToString(Newtonsoft.Json.Formatting.None),
                },
            });
        }
    }
}
