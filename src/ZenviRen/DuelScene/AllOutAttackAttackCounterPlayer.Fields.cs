using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class AllOutAttackAttackCounter
    {
        /// <summary>
        /// The counter spawned from the pool; null before it spawns and after it is despawned.
        /// </summary>
        private GameObject attackCounterGameObject;
    }
}
