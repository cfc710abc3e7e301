using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Roguelike
{
    public partial class ReviseDeckPopup
    {
        public partial class OpenMessage
        {
            /// <summary>
            /// Opened as a duel's reward (one swap) rather than by a power (three).
            /// </summary>
            public bool IsDuelReward;
        }

        [Injection]
        private RoguelikeModule module;

        private Transform[] candidateTransforms;

        /// <summary>
        /// The deck's Deck.MaxCardCount cards in deck order, each a button with a text.
        /// </summary>
        [SceneObject("./Window/MyDeck")]
        private Transform myDeckTransform;
        [SceneObject("./Window/SelectionIndicator")]
        private Transform selectionIndicatorTransform;
        [SceneObject("./Window/SkipButton")]
        private Button skipButton;

        private int selectedCandidateIndex = -1;
        private int revisableCount;
        private bool isDuelReward;
    }
}
