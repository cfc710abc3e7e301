/*
 * Holds the slot's serialized parts and its state while it runs: one current value for each kind
 * of selector state, the resource counters and timelines, and the speech bubble's holder and
 * sequence. The static table turns a neighbour's lane and line difference into the arrow shown
 * toward it, and it is shared by every slot.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Cutscene;
using ZenviRen.Presentation;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The slot's states, each the name of a state of its selectors, and its serialized parts.
    /// </summary>
    public partial class Slot
    {
        public enum GlowState
        {
            NoGlow,
            MoveTarget,
            AttackTarget,
            FocusedTarget,
            SelectedCharacter,
            CanNotTarget,
            DeclinedTargetMyTeam,
            DeclinedTargetEnemyTeam,
        }

        public enum BackState
        {
            Nautral,
            Mine,
            Opposite,
            Mine_Match,
            Opposite_Match,
            Unoccupied_Single,
            Resources,
            Broken,
        }

        /// <summary>
        /// The way to a neighbouring slot, seen from the local player: Up is toward the opponent.
        /// </summary>
        public enum ArrowState
        {
            NoArrow,
            Up,
            Down,
            Left,
            Right,
            UpLeft,
            UpRight,
            DownLeft,
            DownRight,
        }

        public enum RecommendationState
        {
            NoRecommendation,
            RecommendMatching,
        }

        /// <summary>
        /// The arrow toward a neighbour, by (lane difference, line difference) in the local
        /// player's frame, where a smaller line is farther up.
        /// </summary>
        class ArrowDictionary : Dictionary<(int, int), ArrowState>
        {
            /// <summary>
            /// Lets a caller test an offset by its two parts without building the tuple. The slot's
            /// own position, (0, 0), is never a key.
            /// </summary>
            public bool Contains(int lane, int line)
            {
                return ContainsKey((lane, line));
            }

            /// <summary>
            /// Passes the pair on as one tuple key, so the call goes to the dictionary's own lookup
            /// and not back to this overload. When the offset isn't a key, arrowState comes back as
            /// NoArrow, the enum's default.
            /// </summary>
            public bool TryGetValue(int lane, int line, out ArrowState arrowState)
            {
                return TryGetValue((lane, line), out arrowState);
            }
        }

        /// <summary>
        /// Only the eight offsets one step away hold arrows. For example, a neighbour one lane left
        /// and one line up, (-1, -1), gets UpLeft, while (2, 0) and (0, 0) have no entry.
        /// </summary>
        static readonly ArrowDictionary arrowEnumDictionary = new ArrowDictionary
        {
            { (0, -1), ArrowState.Up },
            { (0, 1), ArrowState.Down },
            { (-1, 0), ArrowState.Left },
            { (1, 0), ArrowState.Right },
            { (-1, -1), ArrowState.UpLeft },
            { (1, -1), ArrowState.UpRight },
            { (-1, 1), ArrowState.DownLeft },
            { (1, 1), ArrowState.DownRight },
        };

        [SerializeField] Transform back;
        [SerializeField] Transform borderGroup;
        [SerializeField] Image normalBorder;
        [SerializeField] Image brokenBorder;
        [SerializeField] Image resourcesImage1;
        [SerializeField] Image resourcesImage2;
        [SerializeField] Image resourcesImage3;

        /// <summary>
        /// Starts at Vector3.one unless set in the inspector, unlike the other vectors here, which
        /// start at zero.
        /// </summary>
        [SerializeField] Vector3 speechBubbleHolderScale = Vector3.one;
        [SerializeField] Vector3 speechBubbleHolderRotation;
        [SerializeField] Vector3 speechBubbleRightPosition;
        [SerializeField] Vector3 speechBubbleLeftPosition;
        [SerializeField] int defaultSortingOrder;

        StateSelector_V3 stateSelector;
        StateSelector_V3 arrowStateSelector;
        StateSelector_V3 rarityStateSelector;
        Text damageText;

        /// <summary>
        /// Each starts at its enum's first member (NoGlow, Nautral, NoArrow, NoRecommendation)
        /// until it is set.
        /// </summary>
        GlowState glowState;
        BackState backState;
        ArrowState arrowState;
        RecommendationState recommendationState;

        int shardCount;
        bool isPresented;
        bool isBroken;
        PlayableDirectorHelper resourceGlow;
        PlayableDirectorHelper resourceGlowTimeline;
        PlayableDirectorHelper loot;

        GameObject speechBubbleHolder;
        SpeechBubble speechBubble;
        bool isSpeakingInQueue;
        Sequence speakingSequence;
    }
}
