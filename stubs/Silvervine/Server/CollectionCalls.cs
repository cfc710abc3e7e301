// Stand-in for the game's server: the rewards of the card book's collections (category "Collection").
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class CollectionCalls
    {
        /// <summary>
        /// The collections, in their plainest form: each one's cards and the money given once
        /// they are all owned, by money type.
        /// </summary>
        public static string Json = @"{
            ""Avengers"": {
                ""cards"": [ ""WaspJanetVanDyne"", ""WarMachineJamesRhodes"", ""SquirrelGirlDoreenAlleneGreen"", ""ThorThorOdinson"", ""DoctorStrangeStephenVincentStrange"" ],
                ""reward"": { ""Gold"": 500 }
            },
            ""GuardiansOfGalaxy"": {
                ""cards"": [ ""StarLordPeterQuill"" ],
                ""reward"": { ""Gold"": 100 }
            },
            ""SpecialMission1Card"": {
                ""cards"": [ ""WaspJanetVanDyne"", ""StarLordPeterQuill"" ],
                ""reward"": { ""Gold"": 300 }
            }
        }";

        /// <summary>
        /// The special missions' star collections: the missions of the chapter (every difficulty),
        /// whose three sub-missions each count, and the money given once all are cleared.
        /// </summary>
        public static string StarJson = @"{
            ""SpecialMission1Star"": {
                ""missions"": [ ""200001"", ""200002"", ""200003"", ""200011"", ""200021"" ],
                ""reward"": { ""Gold"": 300 }
            }
        }";

        public static void Register(GameServer server)
        {
            server.Handle("Collection", "ReceiveCardReward", ReceiveCardReward);
            server.Handle("Collection", "ReceiveStarReward", ReceiveStarReward);
        }

        /// <summary>
        /// {collectionName, chapterIndex} -> {userPatch}: the reward of a star collection
        /// (UNKNOWN_COLLECTION) whose missions' sub-missions are all cleared (stars in the
        /// storyHistory rows), once (NOT_ACQUIRABLE).
        /// </summary>
        private static JObject ReceiveStarReward(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var name = (string)arg["collectionName"];
            var collection = JObject.Parse(StarJson)[name];
            if (collection == null)
            {
                throw new LogicException("UNKNOWN_COLLECTION");
            }
            var missions = ((JArray)collection["missions"]).Select(mission => (string)mission).ToList();
            var max = missions.Count * 3;
            var cleared = missions.Sum(mission =>
            {
                var history = user.Document.Read("storyHistory", mission);
                return history == null ? 0 : new[] { "star1", "star2", "star3" }.Count(star => (bool?)history[star] == true);
            });
            var row = user.Document.Read("progressReward", name) ?? new JObject { ["progress"] = 0, ["lastReward"] = 0 };
            if ((int)row["lastReward"] >= max || cleared < max)
            {
                throw new LogicException("NOT_ACQUIRABLE");
            }
            row["progress"] = cleared;
            row["lastReward"] = max;
            user.Document.Write("progressReward", name, row);
            GiveMoney(user, (JObject)collection["reward"]);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        private static void GiveMoney(ServerUser user, JObject reward)
        {
            foreach (var money in reward)
            {
                var row = user.Document.Read("money", money.Key) ?? new JObject { ["moneyType"] = money.Key, ["cash"] = 0, ["free"] = 0 };
                row["free"] = (int)row["free"] + (int)money.Value;
                user.Document.Write("money", money.Key, row);
            }
        }

        /// <summary>
        /// {collectionName} -> {userPatch}: the reward of a collection (UNKNOWN_COLLECTION) whose
        /// cards are all owned, once (NOT_ACQUIRABLE); its progress row keeps the cards owned and
        /// the step rewarded.
        /// </summary>
        private static JObject ReceiveCardReward(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var name = (string)arg["collectionName"];
            var collection = JObject.Parse(Json)[name];
            if (collection == null)
            {
                throw new LogicException("UNKNOWN_COLLECTION");
            }
            var cards = ((JArray)collection["cards"]).Select(card => (string)card).ToList();
            var owned = cards.Count(card => user.Document.Read("card", card) != null);
            var row = user.Document.Read("progressReward", name) ?? new JObject { ["progress"] = 0, ["lastReward"] = 0 };
            if ((int)row["lastReward"] >= cards.Count || owned < cards.Count)
            {
                throw new LogicException("NOT_ACQUIRABLE");
            }
            row["progress"] = owned;
            row["lastReward"] = cards.Count;
            user.Document.Write("progressReward", name, row);

            foreach (var reward in (JObject)collection["reward"])
            {
                var money = user.Document.Read("money", reward.Key) ?? new JObject { ["moneyType"] = reward.Key, ["cash"] = 0, ["free"] = 0 };
                money["free"] = (int)money["free"] + (int)reward.Value;
                user.Document.Write("money", reward.Key, money);
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
