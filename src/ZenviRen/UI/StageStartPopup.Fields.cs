namespace ZenviRen.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using ZenviRen.DuelScene;

    internal partial class StageStartPopup
    {
        /// <summary>
        /// The row of the player's deck cards, the goals (sub-objectives) of a mission, the line of
        /// the trial opponent's name and the line under the opponent leader's description.
        /// </summary>
        [SerializeField] private GameObject deckListGroup;
        [SerializeField] private Transform goalGroup;
        [SerializeField] private Transform characterNameGroup;
        [SerializeField] private GameObject opponentLeaderDescLine;

        /// <summary>
        /// The battlefield backgrounds by name, for a stage that names its own.
        /// </summary>
        [SerializeField] private BattlefieldBackground battlefieldBackground;

        /// <summary>
        /// The compact card prefab of the deck row, loaded on first use.
        /// </summary>
        private GameObject csPrefab;

        /// <summary>
        /// The speech bubbles shown, removed when the popup closes.
        /// </summary>
        private List<GameObject> speechBubbleInstanceList;
    }
}
