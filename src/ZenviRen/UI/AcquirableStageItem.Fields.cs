using UnityEngine;

namespace ZenviRen.UI
{
    public partial class AcquirableStageItem
    {
        /// <summary>
        /// The line drawn under the item.
        /// </summary>
        [SerializeField] private GameObject lineObject;
    }
}
