namespace ZenviRen.DuelScene
{
    partial class AllOutAttackStartDefenderLeaderMoveSequence
    {
        /// <summary>
        /// The leader being attacked.
        /// </summary>
        Leader defenderLeader;
    }
}
