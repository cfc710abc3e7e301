using UnityEngine;

namespace ZenviRen.UI
{
    public partial class AcquirableStagePopup
    {
        /// <summary>
        /// The inactive stage row that each listed stage copies, and the gold purchase part kept
        /// under the rows.
        /// </summary>
        [SerializeField] private GameObject itemSample;
        [SerializeField] private GameObject purchaseGroup;
    }
}
