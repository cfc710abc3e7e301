using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class CharacterTextPopup
    {
        /// <summary>
        /// The hidden text each popup is copied from.
        /// </summary>
        [SerializeField] Text floatingText;
        [SerializeField] RectTransform uiTransform;
        [SerializeField] Transform powerBonusTransform;
        [SerializeField] Transform lifeBonusTransform;

        float floatingTextHeight;
        Text lastFloatingText;
    }
}
