using UnityEngine;

namespace ZenviRen.UI.Shop
{
    public partial class ShopUI
    {
        /// <summary>
        /// Covers the shop to take no touch while a purchase or a scroll runs.
        /// </summary>
        [SerializeField] private GameObject inputBlock;
    }
}
