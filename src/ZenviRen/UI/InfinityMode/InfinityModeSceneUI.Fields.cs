using UnityEngine;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeSceneUI
    {
        /// <summary>
        /// The user's rank, best floor and turns, hidden for a user with no record.
        /// </summary>
        [SerializeField] private GameObject MyRankGroup;
    }
}
