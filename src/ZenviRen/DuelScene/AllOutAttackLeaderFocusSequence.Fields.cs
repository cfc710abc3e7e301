using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class AllOutAttackLeaderFocusSequence
    {
        /// <summary>
        /// The leader's effects spawned for the cut; made when they are spawned.
        /// </summary>
        private List<GameObject> effectGameObjects;
    }
}
