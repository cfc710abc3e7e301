using UnityEngine;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeRankingUI
    {
        /// <summary>
        /// The page of the mode's description, shown on its tab.
        /// </summary>
        [SerializeField] private GameObject ModeDescGroup;
    }
}
