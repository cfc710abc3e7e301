using UnityEngine;

namespace Melvezo
{
    public partial class Rotator
    {
        const string CLASS_NAME = "Rotator";

        /// <summary>
        /// Degrees per second around each axis.
        /// </summary>
        public Vector3 Speed;

        Transform tr;
    }
}
