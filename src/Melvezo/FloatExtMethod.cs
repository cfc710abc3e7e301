using UnityEngine;

namespace Melvezo
{
    public static class FloatExtMethod
    {
        public static bool Approximately(this float a, float b)
        {
            return Mathf.Approximately(a, b);
        }

        /// <summary>
        /// Equal within tolerance.
        /// </summary>
        public static bool Approximately(this float a, float b, float tolerance)
        {
            return Mathf.Abs(a - b) <= tolerance;
        }

        /// <summary>
        /// A number: neither NaN nor infinite.
        /// </summary>
        public static bool IsValid(this float a)
        {
            return !float.IsNaN(a) && !float.IsInfinity(a);
        }
    }
}
