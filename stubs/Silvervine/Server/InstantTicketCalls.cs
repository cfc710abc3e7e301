// Stand-in for the game's server: clearing a stage again with instant-complete tickets (category "Story").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class InstantTicketCalls
    {
        private const string TicketMoneyType = "InstantCompleteTicket";

        public static void Register(GameServer server)
        {
            server.Handle("Story", "UseInstantTicket", UseInstantTicket);
        }

        /// <summary>
        /// {stageType, stageId, count} -> {userPatch}: a stage won with every star is won again
        /// count times, a ticket each, without a duel; each win's rewards come as a mail.
        /// NOT_CLEARED for a stage without its three stars, NOT_ENOUGH_MONEY without the tickets.
        /// </summary>
        private static JObject UseInstantTicket(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var stageType = (string)arg["stageType"];
            var stageId = (string)arg["stageId"];
            var count = (int)arg["count"];
            if (string.IsNullOrEmpty(stageType) || string.IsNullOrEmpty(stageId) || count <= 0)
            {
                throw new LogicException("INVALID_ARGUMENT");
            }
            var history = user.Document.Read("storyHistory", stageId);
            if (history == null || (bool?)history["star1"] != true || (bool?)history["star2"] != true || (bool?)history["star3"] != true)
            {
                throw new LogicException("NOT_CLEARED");
            }
            ShopCalls.Pay(user, TicketMoneyType, count);

            for (var i = 0; i < count; i++)
            {
                StageRewards.GiveWin(user, stageType, stageId, false);
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
