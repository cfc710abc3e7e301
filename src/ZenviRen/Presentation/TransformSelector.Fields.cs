using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Presentation
{
    internal partial class TransformSelector
    {
        /// <summary>
        /// The angle step between two directions: four directions, counterclockwise from Up.
        /// </summary>
        private const int UNIT_ANGLE = 90;

        private enum TargetDirection
        {
            Up,
            Left,
            Down,
            Right,
        }

        /// <summary>
        /// The parts of the transform that a status added by AddStatus writes.
        /// </summary>
        public bool ChangePosition = true;
        public bool ChangeRotation = true;
        public bool ChangeScale = true;

        [SerializeField] private List<Status> statusList = new List<Status>();
        [SerializeField] private TargetDirection testDirection;

        private partial class Status
        {
            [SerializeField] private Vector3 position;
            [SerializeField] private Vector3 rotation;
            [SerializeField] private Vector3 scale;
            [SerializeField] private List<TargetDirection> applyTargets;
            [SerializeField] private bool changePosition;
            [SerializeField] private bool changeRotation;
            [SerializeField] private bool changeScale;
        }
    }
}
