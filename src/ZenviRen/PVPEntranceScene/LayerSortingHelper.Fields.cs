namespace ZenviRen.PVPEntranceScene
{
    using UnityEngine;

    public partial class LayerSortingHelper
    {
        /// <summary>
        /// Added to the sorting order of every canvas and particle renderer below.
        /// </summary>
        [SerializeField] int AdditiveSortingOrder;
    }
}
