// Stand-in for the game's server: random PVP matchmaking and its finish (category "InstantPVP").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class InstantPVPCalls
    {
        private const string Queue = "InstantPVP";

        public static void Register(GameServer server)
        {
            server.Handle("InstantPVP", "Wait", Wait);
            server.Handle("InstantPVP", "Cancel", Cancel);
            server.Handle("InstantPVP", "Confirm", Confirm);
            server.Handle("InstantPVP", "FinishDuel", (session, arg) => PVPRooms.Finish(session, Queue));
        }

        /// <summary>
        /// {deckIndex} -> {}: in line with the deck of the slot.
        /// </summary>
        private static JObject Wait(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deck = Decks.RequireUsable(user, (int)arg["deckIndex"]);
            PVPQueues.Wait(session.Server, user, Queue, PVPSeasons.DeckInfo(user, deck), null);
            return new JObject();
        }

        private static JObject Cancel(ServerSession session, JObject arg)
        {
            PVPQueues.Cancel(session.Server, session.RequireUser(), Queue);
            return new JObject();
        }

        private static JObject Confirm(ServerSession session, JObject arg)
        {
            PVPQueues.Confirm(session.Server, session.RequireUser(), Queue);
            return new JObject();
        }
    }
}
