// Stand-in for the game's server: the laboratory arena's seasons, ranking, rewards and matchmaking (category "LabArena").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class LabArenaCalls
    {
        private const string Ranking = "labArena";
        private const string Queue = "LabArena";

        /// <summary>
        /// The gold a season's reward gives per tier, from the lowest tier.
        /// </summary>
        private const int RewardGoldPerTier = 100;

        public static void Register(GameServer server)
        {
            server.Handle("LabArena", "ReadSeasonInfo", (session, arg) => { session.RequireUser(); return PVPSeasons.SeasonInfo(Ranking); });
            server.Handle("LabArena", "ReadSeasonRecord", ReadSeasonRecord);
            server.Handle("LabArena", "ReadRanking", (session, arg) => PVPSeasons.ReadRanking(session, Ranking));
            server.Handle("LabArena", "ReadTopRanking", (session, arg) => PVPSeasons.ReadTopRanking(session, arg, Ranking));
            server.Handle("LabArena", "ReadRewardInfo", ReadRewardInfo);
            server.Handle("LabArena", "ReceiveReward", ReceiveReward);
            server.Handle("LabArena", "Wait", Wait);
            server.Handle("LabArena", "Cancel", (session, arg) => { PVPQueues.Cancel(session.Server, session.RequireUser(), Queue); return new JObject(); });
            server.Handle("LabArena", "Confirm", (session, arg) => { PVPQueues.Confirm(session.Server, session.RequireUser(), Queue); return new JObject(); });
            server.Handle("LabArena", "FinishDuel", FinishDuel);
        }

        /// <summary>
        /// {finishRecord} -> {userPatch}: the user's lab arena duel is over; the room's result,
        /// not the record reported, counts in the running season's record.
        /// </summary>
        private static JObject FinishDuel(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var room = PVPRooms.TakeEnded(session.Server, user, Queue);
            bool conceded;
            PVPSeasons.CountScore(user, Ranking, room.Duel.IsWinner(room.SideOf(user), out conceded));
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {} -> {record}: the user's record of the running season.
        /// </summary>
        private static JObject ReadSeasonRecord(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            return new JObject { ["record"] = PVPSeasons.RunningRecord(user, Ranking) };
        }

        /// <summary>
        /// {} -> {available, rank, record}: the reward of the last ended season the user played
        /// and hasn't taken; the rank is the user's final one in that season.
        /// </summary>
        private static JObject ReadRewardInfo(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var record = PVPSeasons.FindUnrewardedRecord(user, Ranking);
            return new JObject
            {
                ["available"] = record != null,
                ["rank"] = record == null ? null : (JToken)PVPSeasons.FinalRank(session.Server, user, (string)record["rankingName"]),
                ["record"] = record,
            };
        }

        /// <summary>
        /// {} -> {userPatch}: takes that reward, gold by the season's tier.
        /// </summary>
        private static JObject ReceiveReward(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var record = PVPSeasons.FindUnrewardedRecord(user, Ranking);
            if (record == null)
            {
                throw new LogicException("NO_REWARD");
            }
            record["rewarded"] = true;
            user.Document.Write("seasonRecord", (string)record["rankingName"], record);

            var tierIndex = PVPSeasons.TierIndex(Ranking, (string)record["tier"]);
            var gold = user.Document.Read("money", "Gold") ?? new JObject { ["moneyType"] = "Gold", ["cash"] = 0, ["free"] = 0 };
            gold["free"] = (int)gold["free"] + RewardGoldPerTier * (tierIndex + 1);
            user.Document.Write("money", "Gold", gold);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {} -> {}: in line with the user's lab arena deck (table "contentsDeck", key
        /// "Laboratory_Arena": leaderName, cardNames), which the user must have (INVALID_DECK).
        /// </summary>
        private static JObject Wait(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var deck = user.Document.Read("contentsDeck", "Laboratory_Arena");
            if (deck == null || deck["cardNames"] == null)
            {
                throw new LogicException("INVALID_DECK");
            }
            PVPQueues.Wait(session.Server, user, Queue, PVPSeasons.DeckInfo(user, deck), PVPSeasons.RunningRecord(user, Ranking));
            return new JObject();
        }
    }
}
