using UnityEngine;

namespace Melvezo
{
    public static class RectExtMethod
    {
        /// <summary>
        /// The smallest rect holding this one and the point.
        /// </summary>
        public static Rect ExpandTo(this Rect rect, Vector2 point)
        {
            return Rect.MinMaxRect(Mathf.Min(rect.xMin, point.x), Mathf.Min(rect.yMin, point.y),
                                   Mathf.Max(rect.xMax, point.x), Mathf.Max(rect.yMax, point.y));
        }
    }

    public static class IntExtMethod
    {
        /// <summary>
        /// The next index of a ring of count items: count - 1 goes back to 0.
        /// </summary>
        public static int RotateInc(this int index, int count)
        {
            return (index + 1) % count;
        }
    }
}
