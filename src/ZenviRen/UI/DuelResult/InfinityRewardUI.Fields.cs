using UnityEngine;

namespace ZenviRen.UI.DuelResult
{
    public partial class InfinityRewardUI
    {
        /// <summary>
        /// The rank's texts, hidden when there is no rank.
        /// </summary>
        [SerializeField] private GameObject rankInfoGroup;

        /// <summary>
        /// The new-record marks.
        /// </summary>
        [SerializeField] private GameObject rankNewRecord;
        [SerializeField] private GameObject turnNewRecord;
        [SerializeField] private GameObject waveNewRecord;
    }
}
