/*
 * Binds three scene objects by path through InjectionHelper's SceneObject attribute: the
 * UserLevelUpInfoCanvas root and two panels beneath it.
 */
namespace ZenviRen
{
    using IxmeZa;
    using UnityEngine;

    public partial class LevelUpPopupController
    {
        [InjectionHelper.SceneObjectAttribute("UserLevelUpInfoCanvas")]
        private GameObject levelUpInfoCanvas;
        [InjectionHelper.SceneObjectAttribute("UserLevelUpInfoCanvas/UnlockContentsPanel")]
        private GameObject unlockContentsPanel;
        /// <summary>
        /// The bonus HP group sits under TopMessageGroup, not directly under the canvas.
        /// </summary>
        [InjectionHelper.SceneObjectAttribute("UserLevelUpInfoCanvas/TopMessageGroup/BonusHpGroup")]
        private GameObject bonusHpPanel;
    }
}
