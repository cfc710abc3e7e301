// Stand-in for the game's server: story and practice duels (category "Story").
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class StoryCalls
    {
        public static void Register(GameServer server)
        {
            server.Handle("Story", "Start", Start);
            server.Handle("Story", "Finish", Finish);
            server.Handle("Story", "Cancel", Cancel);
            server.Handle("Story", "StartAIPractice", StartAIPractice);
            server.Handle("Story", "FinishAIPractice", FinishAIPractice);
            server.Handle("Story", "ReadInfinityRanking", ReadInfinityRanking);
            server.Handle("Story", "ReadTopInfinityRanking", ReadTopInfinityRanking);
        }

        /// <summary>
        /// {stageType, stageId, deckIndex} -> {userPatch}: the stage's duel starts; the story row
        /// of the stage type records it as the last played; an infinity floor's also marks the
        /// user's run as played today (InfinityCalls.Play).
        /// </summary>
        private static JObject Start(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var stageType = (string)arg["stageType"];
            var stageId = (string)arg["stageId"];
            int stageNumber;
            if (string.IsNullOrEmpty(stageType) || !int.TryParse(stageId, out stageNumber))
            {
                throw new LogicException("INVALID_STAGE");
            }
            var deckIndex = (int)arg["deckIndex"];
            Decks.RequireUsable(user, deckIndex);

            var story = user.Document.Read("story", stageType) ?? new JObject { ["stageType"] = stageType };
            story["lastPlayed"] = stageId;
            story["lastUpdateTime"] = ServerClock.Now.RawValue;
            user.Document.Write("story", stageType, story);
            if (stageType == InfinityStageType)
            {
                InfinityCalls.Play(user, true);
            }

            user.DuelKind = "Story";
            user.DuelDeckIndex = deckIndex;
            user.DuelStage = stageType + "/" + stageId;
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {stageType, stageId, finishRecord, star} -> {userPatch}: ends the stage's duel. A win
        /// raises the stage type's furthest cleared stage, the stars won are kept per stage, and the
        /// stage's win rewards come as a mail.
        /// </summary>
        private static JObject Finish(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var stageType = (string)arg["stageType"];
            var stageId = (string)arg["stageId"];
            if (user.DuelKind != "Story" || user.DuelStage != stageType + "/" + stageId)
            {
                throw new LogicException("NOT_IN_DUEL");
            }
            user.DuelKind = null;
            user.DuelStage = null;

            var record = arg["finishRecord"] as JObject;
            if (record != null && ((bool?)record["isWin"] == true || IsComicsStage(stageType, stageId)))
            {
                var story = user.Document.Read("story", stageType);
                story["maxFinished"] = Max((string)story["maxFinished"], stageId);
                story["lifetimeMaxFinished"] = Max((string)story["lifetimeMaxFinished"], stageId);
                story["lastUpdateTime"] = ServerClock.Now.RawValue;
                user.Document.Write("story", stageType, story);

                var stars = arg["star"] as JArray ?? new JArray();
                var history = user.Document.Read("storyHistory", stageId);
                var firstWin = history == null;
                history = history ?? new JObject { ["stageId"] = stageId };
                for (var i = 0; i < 3; i++)
                {
                    var key = "star" + (i + 1);
                    history[key] = (bool?)history[key] == true || (i < stars.Count && (bool)stars[i]);
                }
                user.Document.Write("storyHistory", stageId, history);
                DailyMissionCalls.Progress(user, "WinStage", stageId);
                StageRewards.GiveWin(user, stageType, stageId, firstWin);

                if (stageType == InfinityStageType)
                {
                    RecordInfinity(user, stageId, record);
                }
            }
            else if (stageType == InfinityStageType)
            {
                InfinityCalls.Lose(user);
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {stageType, finishRecord} -> {userPatch}: gives up the stage type's running duel.
        /// </summary>
        private static JObject Cancel(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var stageType = (string)arg["stageType"];
            if (user.DuelKind != "Story" || !user.DuelStage.StartsWith(stageType + "/"))
            {
                throw new LogicException("NOT_IN_DUEL");
            }
            user.DuelKind = null;
            user.DuelStage = null;
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// A campaign stage of comics alone (the client's CampaignStageData, IsBattle false): it has
        /// no duel to win, and its finish counts as a win.
        /// </summary>
        private static bool IsComicsStage(string stageType, string stageId)
        {
            var stage = stageType == "story" ? RoomDuel.DB("CampaignStageDataManager").GetStageDataByID(int.Parse(stageId)) : null;
            return stage != null && !stage.IsBattle;
        }

        private static string Max(string a, string b)
        {
            int x, y;
            if (!int.TryParse(a, out x))
            {
                return b;
            }
            return int.TryParse(b, out y) && y > x ? b : a;
        }

        private const string InfinityStageType = "infinity";
        private const int RankingPageSize = 20;
        private const int NearbyRange = 2;

        /// <summary>
        /// The infinity ranking's entry of the user (table "infinityRecord", which the client
        /// keeps no copy of): the furthest stage won, the turns of all the wins and the deck of
        /// the last win.
        /// </summary>
        private static void RecordInfinity(ServerUser user, string stageId, JObject finishRecord)
        {
            var entry = user.Document.Read("infinityRecord", "") ?? new JObject { ["floor"] = 0, ["totalTurn"] = 0 };
            entry["floor"] = System.Math.Max((int)entry["floor"], int.Parse(stageId));
            entry["totalTurn"] = (int)entry["totalTurn"] + ((int?)finishRecord["turn"] ?? 0);
            var deck = user.Document.Read("deck", user.DuelDeckIndex.ToString());
            entry["deck"] = new JObject
            {
                ["DeckName"] = (string)deck["name"] ?? string.Empty,
                ["LeaderCard"] = deck["leaderName"],
                ["Cards"] = new JArray(((JArray)deck["cardNames"]).Select(name => new JObject { ["CardName"] = name, ["Level"] = 1 })),
            };
            user.Document.Write("infinityRecord", "", entry);
        }

        /// <summary>
        /// The users with an infinity entry, best first: further floor, then fewer turns, then
        /// the earlier user. Ranks count from 1.
        /// </summary>
        private static List<JObject> InfinityRanking(GameServer server)
        {
            var ranking = server.Users
                .Select(user => new { user, entry = user.Document.Read("infinityRecord", "") })
                .Where(x => x.entry != null)
                .OrderByDescending(x => (int)x.entry["floor"])
                .ThenBy(x => (int)x.entry["totalTurn"])
                .ThenBy(x => x.user.Id)
                .Select((x, i) => new JObject
                {
                    ["userId"] = x.user.Id,
                    ["userName"] = FriendCalls.Name(x.user),
                    ["rank"] = i + 1,
                    ["floor"] = x.entry["floor"],
                    ["totalTurn"] = x.entry["totalTurn"],
                    ["deck"] = x.entry["deck"],
                })
                .ToList();
            return ranking;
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

        /// <summary>
        /// {} -> {myInfo, topRankers, nearbyRankers, userCaches}: the first page of the ranking,
        /// the user's entry (null when the user has none) with the ranks around it.
        /// </summary>
        private static JObject ReadInfinityRanking(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var ranking = InfinityRanking(session.Server);
            var top = ranking.Take(RankingPageSize).ToList();
            var mine = ranking.FirstOrDefault(ranker => (long)ranker["userId"] == user.Id);
            var nearby = new List<JObject>();
            if (mine != null)
            {
                var index = (int)mine["rank"] - 1;
                var start = System.Math.Max(0, index - NearbyRange);
                nearby = ranking.Skip(start).Take(index + NearbyRange + 1 - start).ToList();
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
        /// {from} -> {result, userCaches}: a page of the ranking from that rank on.
        /// </summary>
        private static JObject ReadTopInfinityRanking(ServerSession session, JObject arg)
        {
            session.RequireUser();
            var from = (int)arg["from"];
            var page = InfinityRanking(session.Server).Skip(System.Math.Max(0, from - 1)).Take(RankingPageSize).ToList();
            return new JObject
            {
                ["result"] = new JArray(page),
                ["userCaches"] = UserCaches(session.Server, page),
            };
        }

        /// <summary>
        /// {deckIndex} -> {userPatch}: a practice duel against the AI with the deck in the slot.
        /// </summary>
        private static JObject StartAIPractice(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deckIndex = (int)arg["deckIndex"];
            Decks.RequireUsable(user, deckIndex);
            user.DuelKind = "AIPractice";
            user.DuelDeckIndex = deckIndex;
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {} -> {userPatch}: the practice duel against the AI ends.
        /// </summary>
        private static JObject FinishAIPractice(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            if (user.DuelKind != "AIPractice")
            {
                throw new LogicException("NOT_IN_DUEL");
            }
            user.DuelKind = null;
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
