using UnityEngine;

namespace ZenviRen.UI.Operation
{
    partial class OperationStartPopup
    {
        /// <summary>
        /// The popup's window, its dimmed background, the row of the player's deck cards and the
        /// row of rewards, each sliding in on its own.
        /// </summary>
        [SerializeField] private GameObject window;
        [SerializeField] private GameObject backGround;
        [SerializeField] private GameObject deckListGroup;
        [SerializeField] private GameObject rewardListGroup;

        /// <summary>
        /// The inactive templates of the experience, gold and point rewards.
        /// </summary>
        [SerializeField] private GameObject rewardExp;
        [SerializeField] private GameObject rewardGold;
        [SerializeField] private GameObject rewardPoint;

        /// <summary>
        /// The hand card prefab of the deck row, loaded on first use.
        /// </summary>
        private GameObject csPrefab;
    }
}
