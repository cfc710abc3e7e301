// Stand-in for the game's server: ranked PVP matchmaking and its record (category "RankingPVP", and its "Testing" calls).
using System;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class RankingPVPCalls
    {
        private const string Queue = "RankingPVP";

        public static void Register(GameServer server)
        {
            server.Handle("RankingPVP", "Wait", Wait);
            server.Handle("RankingPVP", "Cancel", Cancel);
            server.Handle("RankingPVP", "Confirm", Confirm);
            server.Handle("RankingPVP", "FinishDuel", (session, arg) => PVPRooms.Finish(session, Queue));
            server.Handle("Testing", "IncreaseRankingPVPWin", IncreaseWin);
            server.Handle("Testing", "IncreaseRankingPVPLose", IncreaseLose);
            server.Handle("Testing", "ClearRankingPVPRecord", ClearRecord);
        }

        /// <summary>
        /// {deckIndex} -> {}: in line with the deck of the slot and the user's record.
        /// </summary>
        private static JObject Wait(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deck = Decks.RequireUsable(user, (int)arg["deckIndex"]);
            PVPQueues.Wait(session.Server, user, Queue, PVPSeasons.DeckInfo(user, deck), user.Document.Read("seasonRecord", PVPSeasons.RankingPVP));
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

        private static JObject IncreaseWin(ServerSession session, JObject arg)
        {
            Count(session.RequireUser(), true);
            return Patch(session.User);
        }

        private static JObject IncreaseLose(ServerSession session, JObject arg)
        {
            Count(session.RequireUser(), false);
            return Patch(session.User);
        }

        /// <summary>
        /// A win: a trophy more, and at the tier's trophy count the next tier with none, which
        /// pays its promotion reward; the last tier keeps its trophies. A loss: a trophy less,
        /// never below none.
        /// </summary>
        public static void Count(ServerUser user, bool win)
        {
            var record = Record(user);
            record[win ? "win" : "lose"] = (int)record[win ? "win" : "lose"] + 1;
            record["lastWin"] = win;
            var index = Array.IndexOf(PVPSeasons.PVPTiers, (string)record["tier"]);
            if (!win)
            {
                record["tierScore"] = Math.Max(0, (int)record["tierScore"] - 1);
            }
            else if (index < PVPSeasons.PVPTiers.Length - 1)
            {
                record["tierScore"] = (int)record["tierScore"] + 1;
                if ((int)record["tierScore"] >= PVPSeasons.PVPTierTrophies[index])
                {
                    record["tier"] = PVPSeasons.PVPTiers[index + 1];
                    record["tierScore"] = 0;
                    PayPromotion(user, PVPSeasons.PVPTiers[index + 1]);
                }
            }
            user.Document.Write("seasonRecord", PVPSeasons.RankingPVP, record);
        }

        /// <summary>
        /// The reward that the tier reached names (the client's tables:
        /// PVPTierData.PromoteRewardName, its RewardData row) as a delivered
        /// RANKING_PVP_PROMOTE_REWARD mail (args: the tier), which the rank result's
        /// congratulations popup gives.
        /// </summary>
        private static void PayPromotion(ServerUser user, string tier)
        {
            var row = RoomDuel.DB("PVPTierDataRepository").Find(tier);
            MailCalls.Send(user, "RANKING_PVP_PROMOTE_REWARD", new[] { tier }, PVPRooms.Reward((string)row.PromoteRewardName), true);
        }

        private static JObject ClearRecord(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            user.Document.Remove("seasonRecord", PVPSeasons.RankingPVP);
            return Patch(user);
        }

        private static JObject Record(ServerUser user)
        {
            return user.Document.Read("seasonRecord", PVPSeasons.RankingPVP)
                ?? PVPSeasons.NewRecord(PVPSeasons.RankingPVP, PVPSeasons.PVPTiers[0]);
        }

        private static JObject Patch(ServerUser user)
        {
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
