// Stand-in for the game's server: the advanced arena's seasons, duels and rewards (category "Challenge").
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class ChallengeCalls
    {
        /// <summary>
        /// A season lasts a week from Monday 00:00 UTC; the week the server started is season 1.
        /// </summary>
        public static readonly TimeSpan SeasonLength = TimeSpan.FromDays(7);

        public static void Register(GameServer server)
        {
            server.Handle("Challenge", "ReadSeasonInfo", ReadSeasonInfo);
            server.Handle("Challenge", "ReadRewardInfo", ReadRewardInfo);
            server.Handle("Challenge", "ReceiveReward", ReceiveReward);
            server.Handle("Challenge", "ReadSeasonRecord", ReadSeasonRecord);
            server.Handle("Challenge", "ReadRanking", ReadRanking);
            server.Handle("Challenge", "StartDuel", StartDuel);
            server.Handle("Challenge", "FinishDuel", FinishDuel);
        }

        /// <summary>
        /// The arena's lowest tier, where a season's record starts (the client's AdvancedArenaTierData).
        /// </summary>
        public const string FirstTier = "AdvancedArena_Bronze";

        /// <summary>
        /// The tiers from the lowest, the score each starts at, and the score a win gives and a
        /// loss or a concede takes there (the client's AdvancedArenaTierData).
        /// </summary>
        private static readonly string[] Tiers = { FirstTier, "AdvancedArena_Silver", "AdvancedArena_Gold" };
        private static readonly int[] TierMinScores = { 0, 100, 200 };
        private static readonly int[] WinScores = { 20, 20, 15 };
        private static readonly int[] LoseScores = { 10, 15, 20 };

        /// <summary>
        /// Rows of the top rankers, and of those either side of the user.
        /// </summary>
        private const int TopCount = 10;
        private const int NearbyRange = 5;

        /// <summary>
        /// {} -> {userPatch, record}: the user's record of the running season, a new one at the
        /// first tier when there is none.
        /// </summary>
        private static JObject ReadSeasonRecord(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var record = RunningRecord(session.Server, user);
            return new JObject
            {
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["record"] = new JObject
                {
                    ["tier"] = record["tier"], ["tierScore"] = record["tierScore"],
                    ["win"] = record["win"], ["lose"] = record["lose"], ["concede"] = record["concede"],
                },
            };
        }

        /// <summary>
        /// The user's record ({seasonKey, tier, tierScore, win, lose, concede}) of the running
        /// season; a new one at the first tier is written when there is none.
        /// </summary>
        private static JObject RunningRecord(GameServer server, ServerUser user)
        {
            var seasonKey = "Advanced:" + SeasonNumber(server, ServerClock.Now);
            var record = user.Document.Read("challengeRecord", seasonKey);
            if (record == null)
            {
                record = new JObject
                {
                    ["seasonKey"] = seasonKey, ["tier"] = FirstTier, ["tierScore"] = 0,
                    ["win"] = 0, ["lose"] = 0, ["concede"] = 0,
                };
                user.Document.Write("challengeRecord", seasonKey, record);
            }
            return record;
        }

        /// <summary>
        /// {challengeType, deckIndex} -> {opponent, userPatch, serializedDuel}: the opponent is
        /// the player of the season (before anyone has played, any other user) whose score is
        /// nearest the user's, as its row of the ranking with its first deck, which the AI (mode
        /// Arena) plays. The duel is dealt in a room (PVPRooms), the user Player1; FinishDuel ends
        /// it.
        /// </summary>
        private static JObject StartDuel(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            if (string.IsNullOrEmpty((string)arg["challengeType"]))
            {
                throw new LogicException("INVALID_CHALLENGE_TYPE");
            }
            var deck = Decks.RequireUsable(user, (int)arg["deckIndex"]);
            var record = RunningRecord(session.Server, user);
            var seasonKey = (string)record["seasonKey"];
            var score = (int)record["tierScore"];
            var played = Played(session.Server, seasonKey);
            var pool = played.Select(x => x.Key).Where(other => other != user && other.Document.Read("deck", "0") != null).ToList();
            if (pool.Count == 0)
            {
                pool = session.Server.Users.Where(other => other != user && other.Document.Read("deck", "0") != null).ToList();
            }
            var opponent = pool.OrderBy(other => Math.Abs((int)Record(other, seasonKey)["tierScore"] - score)).FirstOrDefault();
            if (opponent == null)
            {
                throw new LogicException("NO_OPPONENT");
            }
            var opponentRow = RankerRow(opponent, Record(opponent, seasonKey), played.FindIndex(x => x.Key == opponent) + 1);

            var serializedDuel = PVPRooms.Open(session.Server, "Challenge", "Challenge", new[] { user, null },
                new[] { PVPSeasons.DeckInfo(user, deck), (JObject)opponentRow["deck"] }, new[] { PVPRooms.LevelOf(user), (int)opponentRow["userLevel"] },
                new[] { "Disable", "Arena" });
            return new JObject
            {
                ["opponent"] = opponentRow,
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["serializedDuel"] = serializedDuel,
            };
        }

        /// <summary>
        /// {challengeType, result, finishRecord} -> {userPatch}: ends the duel StartDuel began,
        /// once its room's duel is over (NOT_IN_DUEL before); the room's result, not the one
        /// reported, counts in the season's record (a win, a loss or a concede), its score moved by
        /// the tier's win or lose score (never below 0), the tier the one the score falls in.
        /// </summary>
        private static JObject FinishDuel(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var room = PVPRooms.TakeEnded(session.Server, user, "Challenge");
            bool conceded;
            var win = room.Duel.IsWinner(room.SideOf(user), out conceded);
            var record = RunningRecord(session.Server, user);
            var tier = Math.Max(0, Array.IndexOf(Tiers, (string)record["tier"]));
            var counted = win ? "win" : conceded ? "concede" : "lose";
            record[counted] = (int)record[counted] + 1;
            record["tierScore"] = Math.Max(0, (int)record["tierScore"] + (win ? WinScores[tier] : -LoseScores[tier]));
            record["tier"] = Tiers[Array.FindLastIndex(TierMinScores, min => min <= (int)record["tierScore"])];
            user.Document.Write("challengeRecord", (string)record["seasonKey"], record);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// A user's record of the season, or a first-tier one with nothing played.
        /// </summary>
        private static JObject Record(ServerUser user, string seasonKey)
        {
            return user.Document.Read("challengeRecord", seasonKey)
                ?? new JObject { ["tier"] = FirstTier, ["tierScore"] = 0, ["win"] = 0, ["lose"] = 0, ["concede"] = 0 };
        }

        /// <summary>
        /// The users who played the season, with their records, by score (ties: more wins first).
        /// </summary>
        private static List<KeyValuePair<ServerUser, JObject>> Played(GameServer server, string seasonKey)
        {
            return server.Users
                .Select(other => new KeyValuePair<ServerUser, JObject>(other, other.Document.Read("challengeRecord", seasonKey)))
                .Where(x => x.Value != null && ((int?)x.Value["win"] ?? 0) + ((int?)x.Value["lose"] ?? 0) + ((int?)x.Value["concede"] ?? 0) > 0)
                .OrderByDescending(x => (int?)x.Value["tierScore"] ?? 0).ThenByDescending(x => (int?)x.Value["win"] ?? 0)
                .ToList();
        }

        /// <summary>
        /// A user's row of the ranking: {rank, tier, userName, userLevel, win, score, deck (the
        /// first, as a DeckInfo)}.
        /// </summary>
        private static JObject RankerRow(ServerUser other, JObject record, int rank)
        {
            var deck = other.Document.Read("deck", "0");
            return new JObject
            {
                ["rank"] = rank,
                ["tier"] = record["tier"],
                ["userName"] = FriendCalls.Name(other),
                ["userLevel"] = other.Document.Read("levelAndExp", "")["level"],
                ["win"] = record["win"],
                ["score"] = record["tierScore"],
                ["deck"] = deck == null ? null : PVPSeasons.DeckInfo(other, deck),
            };
        }

        /// <summary>
        /// {seasonKey} -> {myInfo, totalCount, topRankers, nearbyRankers, friends}: the users who
        /// played that season, by score (ties: more wins first), as {rank, tier, userName,
        /// userLevel, win, score, deck}.
        /// </summary>
        private static JObject ReadRanking(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var seasonKey = (string)arg["seasonKey"] ?? "";
            var played = Played(session.Server, seasonKey);
            var rankers = played.Select((x, i) => RankerRow(x.Key, x.Value, i + 1)).ToList();
            var index = played.FindIndex(x => x.Key == user);
            var nearby = index < 0 ? new List<JObject>() : rankers.Skip(Math.Max(0, index - NearbyRange)).Take(index - Math.Max(0, index - NearbyRange) + NearbyRange + 1).ToList();
            var friendNames = user.Document.ReadAll("friend").Select(friend => (string)friend["userName"]).ToList();
            return new JObject
            {
                ["myInfo"] = index < 0 ? null : rankers[index],
                ["totalCount"] = rankers.Count,
                ["topRankers"] = new JArray(rankers.Take(TopCount)),
                ["nearbyRankers"] = new JArray(nearby),
                ["friends"] = new JArray(rankers.Where(ranker => friendNames.Contains((string)ranker["userName"]))),
            };
        }

        /// <summary>
        /// {challengeType} -> {lastSeason, schedule}: the running season (key "type:number").
        /// </summary>
        private static JObject ReadSeasonInfo(ServerSession session, JObject arg)
        {
            session.RequireUser();
            var challengeType = (string)arg["challengeType"];
            if (string.IsNullOrEmpty(challengeType))
            {
                throw new LogicException("INVALID_CHALLENGE_TYPE");
            }
            var number = SeasonNumber(session.Server, ServerClock.Now);
            var start = SeasonStart(session.Server, number);
            return new JObject
            {
                ["lastSeason"] = new JObject
                {
                    ["seasonKey"] = challengeType + ":" + number,
                    ["phase"] = "Running",
                    ["startTime"] = start.RawValue,
                    ["endTime"] = (start + SeasonLength).RawValue,
                },
                ["schedule"] = new JObject { ["startTime"] = start.RawValue },
            };
        }

        /// <summary>
        /// {} -> {available, rank, record}: the reward of the last season the user played and
        /// hasn't taken.
        /// </summary>
        private static JObject ReadRewardInfo(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var record = FindUnrewardedRecord(session.Server, user);
            return new JObject
            {
                ["available"] = record != null,
                ["rank"] = record == null ? null : record["rank"],
                ["record"] = record == null ? null : new JObject
                {
                    ["tier"] = record["tier"],
                    ["tierScore"] = record["tierScore"],
                    ["win"] = record["win"],
                    ["lose"] = record["lose"],
                    ["concede"] = record["concede"],
                },
            };
        }

        /// <summary>
        /// {} -> {userPatch}: takes the last season's reward, gold by the wins.
        /// </summary>
        private static JObject ReceiveReward(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var record = FindUnrewardedRecord(session.Server, user);
            if (record == null)
            {
                throw new LogicException("NO_REWARD");
            }
            record["rewarded"] = true;
            user.Document.Write("challengeRecord", (string)record["seasonKey"], record);

            var gold = user.Document.Read("money", "Gold") ?? new JObject { ["moneyType"] = "Gold", ["cash"] = 0, ["free"] = 0 };
            gold["free"] = (int)gold["free"] + 100 * ((int?)record["win"] ?? 0);
            user.Document.Write("money", "Gold", gold);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// The user's record ({seasonKey, tier, tierScore, win, lose, concede, rank, rewarded}) of
        /// an ended season whose reward is still there.
        /// </summary>
        private static JObject FindUnrewardedRecord(GameServer server, ServerUser user)
        {
            var running = SeasonNumber(server, ServerClock.Now);
            foreach (var record in user.Document.ReadAll("challengeRecord"))
            {
                var key = (string)record["seasonKey"] ?? "";
                int number;
                if (int.TryParse(key.Substring(key.LastIndexOf(':') + 1), out number) && number < running && (bool?)record["rewarded"] != true)
                {
                    return record;
                }
            }
            return null;
        }

        internal static int SeasonNumber(GameServer server, Timestamp now)
        {
            return (int)((now - SeasonStart(server, 1)).Ticks / SeasonLength.Ticks) + 1;
        }

        private static Timestamp SeasonStart(GameServer server, int number)
        {
            var started = server.StartedAt.ToDateTime(Timezone.UTC).Date;
            var monday = started.AddDays(-(((int)started.DayOfWeek + 6) % 7));
            return Timestamp.FromDateTime(DateTime.SpecifyKind(monday, DateTimeKind.Utc), Timezone.UTC) + TimeSpan.FromTicks(SeasonLength.Ticks * (number - 1));
        }
    }
}
