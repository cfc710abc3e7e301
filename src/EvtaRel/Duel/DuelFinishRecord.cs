using System.Collections.Generic;
using System.Linq;

namespace EvtaRel
{
    /// <summary>
    /// What the server is told when a duel ends: the result for the reporting player, the duel's
    /// length, and that player's records.
    /// </summary>
    public class DuelFinishRecord
    {
        public bool isWin;
        public bool isDraw;
        public bool isConcede;
        public int turn;
        public int remainHp;
        public int maxHp;
        public int duelSeconds;
        public Dictionary<string, int> records = new Dictionary<string, int>();
        public Dictionary<string, int> actionRecords = new Dictionary<string, int>();
        public List<string> usedCards = new List<string>();

        public static DuelFinishRecord CreateDummy(bool isWin)
        {
            return new DuelFinishRecord { isWin = isWin };
        }
    }

    /// <summary>
    /// Options of an advanced-arena duel.
    /// </summary>
    public class ChallengeDuelOptions
    {
        public int AIPenalty;
        public int PlayerHp;
    }
}
