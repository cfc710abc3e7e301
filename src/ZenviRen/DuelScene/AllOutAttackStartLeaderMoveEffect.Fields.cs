using UnityEngine;

namespace ZenviRen.DuelScene
{
    partial class AllOutAttackStartLeaderMoveEffect
    {
        /// <summary>
        /// The particles drawn behind and in front of the leader, spawned from the pool.
        /// </summary>
        GameObject backParticle;
        GameObject frontParticle;
    }
}
