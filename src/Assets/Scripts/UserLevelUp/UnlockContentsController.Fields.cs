using UnityEngine;

namespace Assets.Scripts.UserLevelUp
{
    partial class UnlockContentsController
    {
        /// <summary>
        /// The ribbon holding the list, hidden when a level unlocks nothing.
        /// </summary>
        [SerializeField]
        GameObject contentRibbon;
        /// <summary>
        /// The scroll view's content, parent of one text entry per unlocked content.
        /// </summary>
        [SerializeField]
        Transform viewportContent;
        /// <summary>
        /// The inactive text entry copied for each content.
        /// </summary>
        [SerializeField]
        GameObject contentTextPrefap;
    }
}
