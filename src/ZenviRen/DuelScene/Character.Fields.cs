using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class Character
    {
        /// <summary>
        /// The shades of the figure, in the order of the engine's
        /// EvtaRel.Duel.Character.GradientType; None is no shade.
        /// </summary>
        public enum GradientType
        {
            Enemy,
            Attackable,
            Unreachable,
            Exhausted,
            None,
        }
    }
}
