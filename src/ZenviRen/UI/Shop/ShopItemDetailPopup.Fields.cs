using UnityEngine;

namespace ZenviRen.UI.Shop
{
    public partial class ShopItemDetailPopup
    {
        /// <summary>
        /// The money held: its icon, the icon of the item's own money, their backing; and the
        /// notice of Japan's payment services act.
        /// </summary>
        [SerializeField] private GameObject moneyIcon;
        [SerializeField] private GameObject moneyIcon2;
        [SerializeField] private GameObject moneyIconBG;
        [SerializeField] private GameObject payermentServiceAct;
    }
}
