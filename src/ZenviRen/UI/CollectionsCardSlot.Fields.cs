namespace ZenviRen.UI
{
    using UnityEngine;

    public partial class CollectionsCardSlot
    {
        /// <summary>
        /// What the slot shows when it holds no card.
        /// </summary>
        [SerializeField] GameObject empty;
    }
}
