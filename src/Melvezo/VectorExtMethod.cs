using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Copies of vectors with one part replaced, and comparisons within Mathf.Approximately.
    /// </summary>
    public static class VectorExtMethod
    {
        public static Vector2 OverrideX(this Vector2 v, float x)
        {
            v.x = x;
            return v;
        }

        public static Vector2 OverrideY(this Vector2 v, float y)
        {
            v.y = y;
            return v;
        }

        public static Vector3 OverrideX(this Vector3 v, float x)
        {
            v.x = x;
            return v;
        }

        public static Vector3 OverrideY(this Vector3 v, float y)
        {
            v.y = y;
            return v;
        }

        public static Vector3 OverrideZ(this Vector3 v, float z)
        {
            v.z = z;
            return v;
        }

        /// <summary>
        /// True when every part is approximately equal.
        /// </summary>
        public static bool Approximately(this Vector2 lhs, Vector2 rhs)
        {
            return Mathf.Approximately(lhs.x, rhs.x) && Mathf.Approximately(lhs.y, rhs.y);
        }

        public static bool Approximately(this Vector3 lhs, Vector3 rhs)
        {
            return Mathf.Approximately(lhs.x, rhs.x) && Mathf.Approximately(lhs.y, rhs.y) && Mathf.Approximately(lhs.z, rhs.z);
        }

        /// <summary>
        /// The vector turned by degrees, counter-clockwise for a positive angle: (1,0) by 90 gives
        /// (0,1).
        /// </summary>
        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            var radians = degrees * Mathf.Deg2Rad;
            var cos = Mathf.Cos(radians);
            var sin = Mathf.Sin(radians);
            return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
        }
    }
}
