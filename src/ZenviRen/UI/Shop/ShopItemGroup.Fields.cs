using UnityEngine;

namespace ZenviRen.UI.Shop
{
    public partial class ShopItemGroup
    {
        /// <summary>
        /// The money the group's items cost, with how much of it the user has.
        /// </summary>
        [SerializeField] private GameObject costGroup;
    }
}
