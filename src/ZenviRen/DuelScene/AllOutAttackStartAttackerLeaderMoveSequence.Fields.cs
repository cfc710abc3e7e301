namespace ZenviRen.DuelScene
{
    partial class AllOutAttackStartAttackerLeaderMoveSequence
    {
        /// <summary>
        /// The leader whose side attacks.
        /// </summary>
        Leader attackerLeader;
    }
}
