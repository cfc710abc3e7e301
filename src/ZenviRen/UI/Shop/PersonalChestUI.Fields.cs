using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.Shop
{
    public partial class PersonalChestUI
    {
        /// <summary>
        /// The labels of the two buy buttons, which name how many cards each buys.
        /// </summary>
        [SerializeField] private TextTranslator buy1ButtonText;
        [SerializeField] private TextTranslator buy2ButtonText;
    }
}
