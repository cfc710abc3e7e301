using UnityEngine;

namespace Melvezo
{
    public static class ColorExtMethod
    {
        /// <summary>
        /// The same color with the alpha given.
        /// </summary>
        public static Color OverrideAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
    }
}
