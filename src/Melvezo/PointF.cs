using System;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// A pair of floats as the tables store them, such as an offset or a scale.
    /// </summary>
    [Serializable]
    public struct PointF
    {
        public float x;
        public float y;

        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        public static explicit operator Vector2(PointF point)
        {
            return point.ToVector2();
        }
    }
}
