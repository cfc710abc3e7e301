using System.Collections.Generic;

namespace EvtaRel.Data
{
    /// <summary>
    /// How many cosmic cubes fall on the battlefield when a turn begins. Table maps a turn number
    /// to a cube count; a turn past the last key uses the last key's count, and a turn before the
    /// first key drops none.
    /// </summary>
    public class TurnByCosmicFragmentTable
    {
        public TurnByCosmicFragmentTable(Dictionary<int, int> table)
        {
            Table = table ?? new Dictionary<int, int>();
        }

        public Dictionary<int, int> Table { get; private set; }

        public int GetDropCount(int turn)
        {
            int bestTurn = int.MinValue;
            foreach (var key in Table.Keys)
            {
                if (key <= turn && key > bestTurn)
                {
                    bestTurn = key;
                }
            }
            return bestTurn == int.MinValue ? 0 : Table[bestTurn];
        }
    }
}
