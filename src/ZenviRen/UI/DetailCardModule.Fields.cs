using Melvezo;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class DetailCardModule
    {
        [SceneObject("Front UI Layer/BattlefieldDetailCardPopup")]
        private GameObject gameObject;

        /// <summary>
        /// Where the shown card sits, and the card itself while open.
        /// </summary>
        private GameObject cardSpritePosition;
        private GameObject cardSprite;
    }
}
