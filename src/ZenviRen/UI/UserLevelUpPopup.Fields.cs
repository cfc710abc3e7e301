using UnityEngine;
using Assets.Scripts.UserLevelUp;

namespace ZenviRen.UI
{
    public partial class UserLevelUpPopup
    {
        /// <summary>
        /// The list of contents the level unlocks.
        /// </summary>
        [SerializeField]
        UnlockContentsController unlockContents;

        /// <summary>
        /// The leader HP bonus, shown when the level raises it.
        /// </summary>
        [SerializeField]
        GameObject bonusHpPanel;
    }
}
