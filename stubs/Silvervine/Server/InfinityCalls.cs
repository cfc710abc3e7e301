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
        /// row "infinity" starts over), for an entrance ticket when asked, or its price in gems
        /// when the user holds none: NOT_ENOUGH_MONEY without either. The user's "infinity" row
        /// keeps which chapters were ever played.
        /// </summary>
        private static JObject ResetInfinity(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            if ((bool)arg["isUseTicket"])
            {
                var ticket = user.Document.Read("money", TicketMoneyType);
                if (ticket != null && (int)ticket["free"] + (int)ticket["cash"] > 0)
                {
                    ShopCalls.Pay(user, TicketMoneyType, 1);
                }
                else
                {
                    // The purchase popup's price, read from the client's tables.
                    ShopCalls.Pay(user, "Gem", (int)RoomDuel.DB("CommonConstants")["InfinityEntranceTicketPrice"]);
                }
            }

            Play(user, false);
            user.Document.Remove("story", "infinity");
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// The user's "infinity" row, as the infinity screen reads it: a run played today (a new
        /// one, or a floor of it started: Story.Start) is playing and not finished. A floor
        /// started also ends the user's first play, which the screen counts until chapters 0 and
        /// 1 are played: the floors here are one chapter, played as both.
        /// </summary>
        internal static void Play(ServerUser user, bool floorStarted)
        {
            var row = user.Document.Read("infinity", "") ?? new JObject { ["chapter0Played"] = false, ["chapter1Played"] = false };
            row["date"] = AccountCalls.Today(user);
            row["isPlaying"] = true;
            row["isFinished"] = false;
            if (floorStarted)
            {
                row["chapter0Played"] = true;
                row["chapter1Played"] = true;
            }
            user.Document.Write("infinity", "", row);
        }

        /// <summary>
        /// A floor lost (Story.Finish) ends the run: finished, no longer playing.
        /// </summary>
        internal static void Lose(ServerUser user)
        {
            var row = user.Document.Read("infinity", "");
            row["isPlaying"] = false;
            row["isFinished"] = true;
            user.Document.Write("infinity", "", row);
        }
    }
}
