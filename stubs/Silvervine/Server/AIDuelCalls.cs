// Stand-in for the game's server: duels against the AI that the server follows (category "AIDuel").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class AIDuelCalls
    {
        public static void Register(GameServer server)
        {
            server.Handle("AIDuel", "Start", Start);
            server.Handle("AIDuel", "Finish", Finish);
        }

        /// <summary>
        /// {deckIndex, aiLeaderName, aiDeckString} -> {userPatch}.
        /// </summary>
        private static JObject Start(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deckIndex = (int)arg["deckIndex"];
            Decks.RequireUsable(user, deckIndex);
            if (string.IsNullOrEmpty((string)arg["aiLeaderName"]) || string.IsNullOrEmpty((string)arg["aiDeckString"]))
            {
                throw new LogicException("INVALID_AI_DECK");
            }
            user.DuelKind = "AIDuel";
            user.DuelDeckIndex = deckIndex;
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {} -> {userPatch, serverResult}: ends the duel that Start began. The server does not play
        /// the duel, so it leaves the outcome to the client (serverResult null).
        /// </summary>
        private static JObject Finish(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            if (user.DuelKind != "AIDuel")
            {
                throw new LogicException("NOT_IN_DUEL");
            }
            user.DuelKind = null;
            return new JObject
            {
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["serverResult"] = null,
            };
        }
    }
}
