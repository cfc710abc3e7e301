using UnityEngine;

namespace ZenviRen.UI.Shop
{
    public partial class ShopItem_CosmicCluster
    {
        /// <summary>
        /// The band shown on an item with bonus products.
        /// </summary>
        [SerializeField] private GameObject eventBand;

        public partial class ProductView
        {
            public GameObject Root;
        }
    }
}
