using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.Shop
{
    public partial class CardPurchasePopup
    {
        /// <summary>
        /// The line that names the card on sale.
        /// </summary>
        [SerializeField] private TextTranslator subText;

        public partial class ProductGruop
        {
            public GameObject SoldOut;
        }
    }
}
