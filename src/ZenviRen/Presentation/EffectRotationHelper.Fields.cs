using UnityEngine;

namespace ZenviRen.Presentation
{
    public partial class EffectRotationHelper
    {
        /// <summary>
        /// The plane in which the angle is measured.
        /// </summary>
        public enum TargetFieldEnum
        {
            XZ,
            XY,
            YZ,
        }

        public enum RotationEnum
        {
            Clockwise,
            Anticlockwise,
        }

        /// <summary>
        /// The local Euler angle that takes the measured angle.
        /// </summary>
        public enum ApplyTargetEnum
        {
            LocalAngleX,
            LocalAngleY,
            LocalAngleZ,
        }

        [SerializeField] public TargetFieldEnum TargetField;
        [SerializeField] public RotationEnum RotationType;
        [SerializeField] public ApplyTargetEnum ApplyTarget;
    }
}
