// Stand-in for the game's server: story and practice duels (category "Story").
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
        }

        /// <summary>
        /// {stageType, stageId, deckIndex} -> {userPatch}: the stage's duel starts; the story row
        /// of the stage type records it as the last played.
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

            user.DuelKind = "Story";
            user.DuelDeckIndex = deckIndex;
            user.DuelStage = stageType + "/" + stageId;
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {stageType, stageId, finishRecord, star} -> {userPatch}: ends the stage's duel. A win
        /// raises the stage type's furthest cleared stage, and the stars won are kept per stage.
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
            if (record != null && (bool?)record["isWin"] == true)
            {
                var story = user.Document.Read("story", stageType);
                story["maxFinished"] = Max((string)story["maxFinished"], stageId);
                story["lifetimeMaxFinished"] = Max((string)story["lifetimeMaxFinished"], stageId);
                story["lastUpdateTime"] = ServerClock.Now.RawValue;
                user.Document.Write("story", stageType, story);

                var stars = arg["star"] as JArray ?? new JArray();
                var history = user.Document.Read("storyHistory", stageId) ?? new JObject { ["stageId"] = stageId };
                for (var i = 0; i < 3; i++)
                {
                    var key = "star" + (i + 1);
                    history[key] = (bool?)history[key] == true || (i < stars.Count && (bool)stars[i]);
                }
                user.Document.Write("storyHistory", stageId, history);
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

        private static string Max(string a, string b)
        {
            int x, y;
            if (!int.TryParse(a, out x))
            {
                return b;
            }
            return int.TryParse(b, out y) && y > x ? b : a;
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
    }
}
