using UnityEngine;

namespace ZenviRen.DuelScene
{
    internal partial class HandCardPool
    {
        /// <summary>
        /// Where the card views not in use are parked, hidden.
        /// </summary>
        GameObject poolRoot;
    }
}
