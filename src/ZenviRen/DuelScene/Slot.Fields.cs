using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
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
    }
}
