// Stand-in for the game's server: the advanced arena's seasons and their rewards (category "Challenge").
using System;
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
