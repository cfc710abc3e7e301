/*
 * Score factors, mostly in My and Opponent pairs, plus ActionCardRemains; no explicit values, so
 * each member's number is its position.
 */
namespace EvtaRel.Duel.AI {

    public  enum ScoreCase {
        /// <summary>
        /// OpponentLeaderHp has no My counterpart and, as value 0, is the default.
        /// </summary>
        OpponentLeaderHp,
        MyCharacterAttack,
        MyCharacterHp,
        MyNeighbor,
        MyNeighborEnemy,
        MyResourceCount,
        MyMatchableCount,
        OpponentCharacterAttack,
        OpponentCharacterHp,
        OpponentNeighbor,
        OpponentNeighborEnemy,
        OpponentResourceCount,
        OpponentMatchableCount,
        ActionCardRemains,
    }
}
