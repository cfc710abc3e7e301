using UnityEngine;

namespace ZenviRen.Presentation
{
    public partial class EffectLengthHelper
    {
        /// <summary>
        /// The axis of the effect's scale that stretches with the distance; None leaves it.
        /// </summary>
        public enum ScaleTargetEnum
        {
            None,
            X,
            Y,
            Z,
        }

        /// <summary>
        /// The distance that the effect covers at scale 1.
        /// </summary>
        [SerializeField] public float UnitLength = 1f;
        [SerializeField] public ScaleTargetEnum ScaleTarget;
    }
}
