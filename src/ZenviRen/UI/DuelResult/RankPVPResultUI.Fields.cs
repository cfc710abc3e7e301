using UnityEngine;

namespace ZenviRen.UI.DuelResult
{
    public partial class RankPVPResultUI
    {
        /// <summary>
        /// The win-streak mark.
        /// </summary>
        [SerializeField] private GameObject winningStreak;
    }
}
