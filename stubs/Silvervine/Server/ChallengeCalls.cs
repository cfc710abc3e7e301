// Stand-in for the game's server: the advanced arena's seasons and their rewards (category "Challenge").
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
        }

        /// <summary>
        /// The arena's lowest tier, where a season's record starts (the client's AdvancedArenaTierData).
        /// </summary>
        public const string FirstTier = "AdvancedArena_Bronze";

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
            var seasonKey = "Advanced:" + SeasonNumber(session.Server, ServerClock.Now);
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
        /// {seasonKey} -> {myInfo, totalCount, topRankers, nearbyRankers, friends}: the users who
        /// played that season, by score (ties: more wins first), as {rank, tier, userName,
        /// userLevel, win, score, deck}.
        /// </summary>
        private static JObject ReadRanking(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var seasonKey = (string)arg["seasonKey"] ?? "";
            var played = session.Server.Users
                .Select(other => new { User = other, Record = other.Document.Read("challengeRecord", seasonKey) })
                .Where(x => x.Record != null && ((int?)x.Record["win"] ?? 0) + ((int?)x.Record["lose"] ?? 0) + ((int?)x.Record["concede"] ?? 0) > 0)
                .OrderByDescending(x => (int?)x.Record["tierScore"] ?? 0).ThenByDescending(x => (int?)x.Record["win"] ?? 0)
                .ToList();
            var rankers = new List<JObject>();
            for (int i = 0; i < played.Count; i++)
            {
                var deck = played[i].User.Document.Read("deck", "0");
                rankers.Add(new JObject
                {
                    ["rank"] = i + 1,
                    ["tier"] = played[i].Record["tier"],
                    ["userName"] = FriendCalls.Name(played[i].User),
                    ["userLevel"] = played[i].User.Document.Read("levelAndExp", "")["level"],
                    ["win"] = played[i].Record["win"],
                    ["score"] = played[i].Record["tierScore"],
                    ["deck"] = deck == null ? null : PVPSeasons.DeckInfo(played[i].User, deck),
                });
            }
            var index = played.FindIndex(x => x.User == user);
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
