// Stand-in for the game's server: the test calls the debug tools make (categories "Testing" and "TestingCard").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class TestingCalls
    {
        public static void Register(GameServer server)
        {
            server.Handle("Testing", "SetStoryProgress", SetStoryProgress);
            server.Handle("TestingCard", "AddMany", AddMany);
        }

        /// <summary>
        /// {stageType, stageId} -> {userPatch}: the stage type's furthest cleared stage becomes
        /// stageId.
        /// </summary>
        private static JObject SetStoryProgress(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var stageType = (string)arg["stageType"];
            var stageId = (string)arg["stageId"];
            int stageNumber;
            if (string.IsNullOrEmpty(stageType) || !int.TryParse(stageId, out stageNumber))
            {
                throw new LogicException("INVALID_STAGE");
            }
            var story = user.Document.Read("story", stageType) ?? new JObject { ["stageType"] = stageType };
            story["maxFinished"] = stageId;
            story["lifetimeMaxFinished"] = stageId;
            story["lastUpdateTime"] = ServerClock.Now.RawValue;
            user.Document.Write("story", stageType, story);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {cardNames, count} -> {userPatch}: count of each card; a card the user has gets them as
        /// extra copies.
        /// </summary>
        private static JObject AddMany(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var count = (int)arg["count"];
            var cardNames = arg["cardNames"] as JArray;
            if (cardNames == null || count <= 0)
            {
                throw new LogicException("INVALID_ARGUMENT");
            }
            var now = ServerClock.Now.RawValue;
            foreach (var name in cardNames)
            {
                var card = user.Document.Read("card", (string)name);
                if (card == null)
                {
                    card = new JObject { ["cardName"] = name, ["level"] = 1, ["extra"] = count - 1, ["firstCreatedAt"] = now };
                }
                else
                {
                    card["extra"] = (int)card["extra"] + count;
                }
                card["lastUpdatedAt"] = now;
                user.Document.Write("card", (string)name, card);
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
