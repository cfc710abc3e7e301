using System.Linq;
using EvtaRel.Duel;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The leader of an AI opponent, always with its leader skill off.
    /// </summary>
    public static class AILeaderFactory
    {
        /// <summary>
        /// isTutorial: the leader of the starter deck that the tutorial's opponent plays.
        /// isRandom: one of the leaders that have an AI practice deck, another than the user's
        /// when there is one. Otherwise (and when no such leader is found) the user's own leader.
        /// </summary>
        public static EvtaRel.Duel.Leader CreateAILeader(string userLeaderName, bool isTutorial, bool isRandom)
        {
            var name = userLeaderName;
            if (isTutorial)
            {
                var starterDeck = DB.InitialDeckDataRepository.Get("StarterDeck");
                if (starterDeck != null)
                    name = starterDeck.LeaderCard;
            }
            else if (isRandom)
            {
                var leaders = DB.LeaderDataRepository.GetAllNames()
                    .Where(x => DB.InitialDeckDataRepository.GetAIPracticeDeck(x) != null)
                    .ToList();
                var others = leaders.Where(x => x != userLeaderName).ToList();
                if (others.Count > 0)
                    leaders = others;
                if (leaders.Count > 0)
                    name = leaders[UnityEngine.Random.Range(0, leaders.Count)];
            }

            var leaderData = DB.LeaderDataRepository.Find(name);
            return DB.LeaderDataRepository.CreateLogicLeader(name, leaderData == null ? 0 : leaderData.DefaultHp, false, null);
        }
    }
}
