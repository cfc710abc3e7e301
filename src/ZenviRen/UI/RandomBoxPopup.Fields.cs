using UnityEngine;

namespace ZenviRen.UI
{
    partial class RandomBoxPopup
    {
        /// <summary>
        /// The slot copied once per reward card.
        /// </summary>
        [SerializeField] private GameObject rewardsSlotPrefab;
    }
}
