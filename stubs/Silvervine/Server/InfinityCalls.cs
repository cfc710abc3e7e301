// Stand-in for the game's server: the runs of infinity mode (category "Story").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class InfinityCalls
    {
        private const string TicketMoneyType = "InfinityEntranceTicket";

        public static void Register(GameServer server)
        {
            server.Handle("Story", "ResetInfinity", ResetInfinity);
        }

        /// <summary>
        /// {isUseTicket} -> {userPatch}: a new run begins today from the first floor (the story
        /// row "infinity" starts over), for an entrance ticket when asked: NOT_ENOUGH_MONEY
        /// without one. The user's "infinity" row keeps which chapters were ever played.
        /// </summary>
        private static JObject ResetInfinity(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            if ((bool)arg["isUseTicket"])
            {
                ShopCalls.Pay(user, TicketMoneyType, 1);
            }

            var row = user.Document.Read("infinity", "") ?? new JObject { ["chapter0Played"] = false, ["chapter1Played"] = false };
            row["date"] = AccountCalls.Today(user);
            row["isPlaying"] = true;
            row["isFinished"] = false;
            user.Document.Write("infinity", "", row);
            user.Document.Remove("story", "infinity");
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
