// Stand-in for the game's server: the ranking arena, ranked PVP's last tier (category "RankingArena").
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class RankingArenaCalls
    {
        private const string Ranking = "rankingArena";
        private const string Queue = "RankingArena";

        public static void Register(GameServer server)
        {
            server.Handle("RankingArena", "ReadSeasonInfo", (session, arg) => { CloseSeasons(session.Server, session.RequireUser()); return PVPSeasons.SeasonInfo(Ranking); });
            server.Handle("RankingArena", "ReadSeasonRecord", ReadSeasonRecord);
            server.Handle("RankingArena", "ReadRanking", (session, arg) => PVPSeasons.ReadRanking(session, Ranking));
            server.Handle("RankingArena", "ReadTopRanking", (session, arg) => PVPSeasons.ReadTopRanking(session, arg, Ranking));
            server.Handle("RankingArena", "Wait", Wait);
            server.Handle("RankingArena", "Cancel", (session, arg) => { PVPQueues.Cancel(session.Server, session.RequireUser(), Queue); return new JObject(); });
            server.Handle("RankingArena", "Confirm", (session, arg) => { PVPQueues.Confirm(session.Server, session.RequireUser(), Queue); return new JObject(); });
            server.Handle("RankingArena", "FinishDuel", (session, arg) => PVPRooms.Finish(session, Queue));
        }

        /// <summary>
        /// The seasons that have ended since the user played them, closed as the user's client
        /// next asks for the season: each one's reward, that of the user's tier at its end (the
        /// client's tables: CompetitiveArenaData.SeasonRewardName, its RewardData row), comes as a
        /// delivered RANKING_PVP_SEASON_REWARD mail (args: the season's number, the tier, the
        /// final rank, the score).
        /// </summary>
        private static void CloseSeasons(GameServer server, ServerUser user)
        {
            for (JObject record; (record = PVPSeasons.FindUnrewardedRecord(user, Ranking)) != null;)
            {
                var key = (string)record["rankingName"];
                record["rewarded"] = true;
                user.Document.Write("seasonRecord", key, record);
                var tier = RoomDuel.DB("CompetitiveArenaDataRepository").Find((string)record["tier"]);
                MailCalls.Send(user, "RANKING_PVP_SEASON_REWARD",
                    new[] { key.Substring(key.LastIndexOf(':') + 1), (string)record["tier"], PVPSeasons.FinalRank(server, user, key).ToString(), (string)record["tierScore"] },
                    PVPRooms.Reward((string)tier.SeasonRewardName), true);
            }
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
        /// {deckIndex} -> {}: in line with the deck of the slot; only for a user at ranked PVP's
        /// last tier (NOT_QUALIFIED).
        /// </summary>
        private static JObject Wait(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var ranked = user.Document.Read("seasonRecord", PVPSeasons.RankingPVP);
            if (ranked == null || (string)ranked["tier"] != PVPSeasons.PVPTiers.Last())
            {
                throw new LogicException("NOT_QUALIFIED");
            }
            var deck = Decks.RequireUsable(user, (int)arg["deckIndex"]);
            PVPQueues.Wait(session.Server, user, Queue, PVPSeasons.DeckInfo(user, deck), PVPSeasons.RunningRecord(user, Ranking));
            return new JObject();
        }
    }
}
