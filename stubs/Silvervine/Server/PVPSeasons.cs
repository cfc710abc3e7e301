// Stand-in for the game's server: the seasons, records and rankings of the ranked PVP modes (ranked PVP, ranking arena, lab arena).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class PVPSeasons
    {
        /// <summary>
        /// A season lasts a week from Monday 00:00 UTC, numbered from the week of 2000-01-03.
        /// </summary>
        public static readonly TimeSpan SeasonLength = TimeSpan.FromDays(7);
        private static readonly Timestamp FirstSeasonStart = Timestamp.FromDateTime(new DateTime(2000, 1, 3, 0, 0, 0, DateTimeKind.Utc), Timezone.UTC);

        public const int RankingPageSize = 20;
        public const int NearbyRange = 5;

        /// <summary>
        /// The ranked PVP record's key in the user's "seasonRecord" table; it has no seasons.
        /// </summary>
        public const string RankingPVP = "rankingPVP";

        /// <summary>
        /// The tiers of ranked PVP from the lowest, with the wins a promotion needs; the last tier
        /// plays the ranking arena (the client's PVPTierData).
        /// </summary>
        public static readonly string[] PVPTiers = { "RankPVP_Bronze2", "RankPVP_Bronze1", "RankPVP_Silver", "RankPVP_Master" };
        public static readonly int[] PVPTierTrophies = { 3, 3, 3, 0 };

        /// <summary>
        /// The score tiers of the seasoned rankings from the lowest, by the score they start at
        /// (the client's CompetitiveArenaData and PVPMainRuleLaboratoryData).
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<string, int>[]> scoreTiers = new Dictionary<string, KeyValuePair<string, int>[]>
        {
            { "rankingArena", new[] { Tier("Arena_Bronze", 0), Tier("Arena_Silver", 100), Tier("Arena_Gold", 200) } },
            { "labArena", new[] { Tier("LabArena_Bronze", 0), Tier("LabArena_Silver", 100), Tier("LabArena_Gold", 200) } },
        };

        /// <summary>
        /// The score a win gives and a loss takes in the seasoned rankings (never below 0).
        /// </summary>
        public const int WinScore = 20;
        public const int LoseScore = 10;

        private static KeyValuePair<string, int> Tier(string name, int minScore)
        {
            return new KeyValuePair<string, int>(name, minScore);
        }

        public static int SeasonNumber(Timestamp now)
        {
            return (int)((now - FirstSeasonStart).Ticks / SeasonLength.Ticks) + 1;
        }

        public static Timestamp SeasonStart(int number)
        {
            return FirstSeasonStart + TimeSpan.FromTicks(SeasonLength.Ticks * (number - 1));
        }

        /// <summary>
        /// "ranking:number" of the running season.
        /// </summary>
        public static string RunningSeasonKey(string ranking)
        {
            return ranking + ":" + SeasonNumber(ServerClock.Now);
        }

        /// <summary>
        /// {lastSeason, schedule} of the running season.
        /// </summary>
        public static JObject SeasonInfo(string ranking)
        {
            var number = SeasonNumber(ServerClock.Now);
            var start = SeasonStart(number);
            var end = start + SeasonLength;
            return new JObject
            {
                ["lastSeason"] = new JObject
                {
                    ["seasonKey"] = ranking + ":" + number,
                    ["phase"] = "Running",
                    ["startTime"] = start.RawValue,
                    ["endTime"] = end.RawValue,
                },
                ["schedule"] = new JObject { ["startTime"] = start.RawValue, ["endTime"] = end.RawValue },
            };
        }

        /// <summary>
        /// The user's record of the season ("seasonRecord" row keyed by the season key:
        /// rankingName, tier, tierScore, lastWin, win, lose, deck, rewarded), or null.
        /// </summary>
        public static JObject ReadRecord(ServerUser user, string seasonKey)
        {
            return user.Document.Read("seasonRecord", seasonKey);
        }

        /// <summary>
        /// The record of the running season; a user without one starts at the lowest tier with no
        /// score (not written until it changes).
        /// </summary>
        public static JObject RunningRecord(ServerUser user, string ranking)
        {
            var key = RunningSeasonKey(ranking);
            return ReadRecord(user, key) ?? NewRecord(key, TierOf(ranking, 0));
        }

        public static JObject NewRecord(string rankingName, string tier)
        {
            return new JObject
            {
                ["rankingName"] = rankingName,
                ["tier"] = tier,
                ["tierScore"] = 0,
                ["lastWin"] = false,
                ["win"] = 0,
                ["lose"] = 0,
            };
        }

        /// <summary>
        /// Writes a seasoned record, its tier following its score.
        /// </summary>
        public static void WriteRecord(ServerUser user, JObject record)
        {
            var rankingName = (string)record["rankingName"];
            var ranking = rankingName.Substring(0, rankingName.LastIndexOf(':'));
            record["tier"] = TierOf(ranking, (int)record["tierScore"]);
            user.Document.Write("seasonRecord", rankingName, record);
        }

        /// <summary>
        /// A duel's result in the running season's record: a win or a loss more, the score moved.
        /// </summary>
        public static void CountScore(ServerUser user, string ranking, bool win)
        {
            var record = RunningRecord(user, ranking);
            record[win ? "win" : "lose"] = (int)record[win ? "win" : "lose"] + 1;
            record["lastWin"] = win;
            record["tierScore"] = Math.Max(0, (int)record["tierScore"] + (win ? WinScore : -LoseScore));
            WriteRecord(user, record);
        }

        /// <summary>
        /// The tier's place from the lowest (0), -1 for no tier of the ranking.
        /// </summary>
        public static int TierIndex(string ranking, string tier)
        {
            return Array.FindIndex(scoreTiers[ranking], x => x.Key == tier);
        }

        public static string TierOf(string ranking, int score)
        {
            return scoreTiers[ranking].Last(tier => score >= tier.Value).Key;
        }

        /// <summary>
        /// The users with a record of the season, best first: higher score, then more wins, then
        /// the earlier user; ranks count from 1.
        /// </summary>
        public static List<JObject> Ranking(GameServer server, string seasonKey)
        {
            return server.Users
                .Select(user => new { user, record = ReadRecord(user, seasonKey) })
                .Where(x => x.record != null)
                .OrderByDescending(x => (int)x.record["tierScore"])
                .ThenByDescending(x => (int)x.record["win"])
                .ThenBy(x => x.user.Id)
                .Select((x, i) => new JObject
                {
                    ["userId"] = x.user.Id,
                    ["userName"] = FriendCalls.Name(x.user),
                    ["rank"] = i + 1,
                    ["tier"] = x.record["tier"],
                    ["score"] = x.record["tierScore"],
                    ["win"] = x.record["win"],
                    ["lose"] = x.record["lose"],
                    ["deck"] = x.record["deck"],
                })
                .ToList();
        }

        /// <summary>
        /// {myInfo, topRankers, nearbyRankers, userCaches} of the running season: the first page
        /// and the user's entry (null when the user has none) with the ranks around it.
        /// </summary>
        public static JObject ReadRanking(ServerSession session, string ranking)
        {
            var user = session.RequireUser();
            var rankers = Ranking(session.Server, RunningSeasonKey(ranking));
            var top = rankers.Take(RankingPageSize).ToList();
            var mine = rankers.FirstOrDefault(ranker => (long)ranker["userId"] == user.Id);
            var nearby = new List<JObject>();
            if (mine != null)
            {
                var index = (int)mine["rank"] - 1;
                var start = Math.Max(0, index - NearbyRange);
                nearby = rankers.Skip(start).Take(index + NearbyRange + 1 - start).ToList();
            }
            return new JObject
            {
                ["myInfo"] = mine,
                ["topRankers"] = new JArray(top),
                ["nearbyRankers"] = new JArray(nearby),
                ["userCaches"] = UserCaches(session.Server, top.Concat(nearby)),
            };
        }

        /// <summary>
        /// {from} -> {result, userCaches}: a page of the running season's ranking from that rank on.
        /// </summary>
        public static JObject ReadTopRanking(ServerSession session, JObject arg, string ranking)
        {
            session.RequireUser();
            var from = (int)arg["from"];
            var page = Ranking(session.Server, RunningSeasonKey(ranking)).Skip(Math.Max(0, from - 1)).Take(RankingPageSize).ToList();
            return new JObject
            {
                ["result"] = new JArray(page),
                ["userCaches"] = UserCaches(session.Server, page),
            };
        }

        /// <summary>
        /// The final rank of the user in an ended season, or null.
        /// </summary>
        public static int? FinalRank(GameServer server, ServerUser user, string seasonKey)
        {
            var mine = Ranking(server, seasonKey).FirstOrDefault(ranker => (long)ranker["userId"] == user.Id);
            return mine == null ? null : (int?)mine["rank"];
        }

        /// <summary>
        /// The user's record of an ended season whose reward is still there, the latest first.
        /// </summary>
        public static JObject FindUnrewardedRecord(ServerUser user, string ranking)
        {
            var running = SeasonNumber(ServerClock.Now);
            return user.Document.ReadAll("seasonRecord")
                .Where(record => ((string)record["rankingName"] ?? "").StartsWith(ranking + ":") && (bool?)record["rewarded"] != true)
                .Select(record => new { record, number = SeasonOf((string)record["rankingName"]) })
                .Where(x => x.number > 0 && x.number < running)
                .OrderByDescending(x => x.number)
                .Select(x => x.record)
                .FirstOrDefault();
        }

        private static int SeasonOf(string rankingName)
        {
            int number;
            return int.TryParse(rankingName.Substring(rankingName.LastIndexOf(':') + 1), out number) ? number : 0;
        }

        /// <summary>
        /// The deck of the slot as the client's DeckInfo, with the user's card levels.
        /// </summary>
        public static JObject DeckInfo(ServerUser user, JObject deck)
        {
            return new JObject
            {
                ["DeckName"] = (string)deck["name"] ?? string.Empty,
                ["LeaderCard"] = deck["leaderName"],
                ["Cards"] = new JArray(((JArray)deck["cardNames"]).Select(name =>
                {
                    var card = user.Document.Read("card", (string)name);
                    return new JObject { ["CardName"] = name, ["Level"] = card == null ? 1 : (int)card["level"] };
                })),
            };
        }

        private static JObject UserCaches(GameServer server, IEnumerable<JObject> rankers)
        {
            var caches = new JObject();
            foreach (var ranker in rankers)
            {
                var userId = (long)ranker["userId"];
                caches[userId.ToString()] = FriendCalls.UserCache(server, server.Users.First(user => user.Id == userId));
            }
            return caches;
        }
    }
}
