using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The edge of the camera's view, drawn in by a margin in pixels, as a barrier that things
    /// moving across the screen stop at.
    /// </summary>
    public static class RectBarrier
    {
        /// <summary>
        /// The world point where a line from position along direction meets the barrier, at
        /// position's depth. A point already outside the barrier, or a direction that doesn't move
        /// on screen, gives position back.
        /// </summary>
        public static Vector3 CalculatePosition(Camera camera, Vector3 direction, float margin, Vector3 position)
        {
            var from = camera.WorldToScreenPoint(position);
            var screenDirection = camera.WorldToScreenPoint(position + direction) - from;

            var min = new Vector2(margin, margin);
            var max = new Vector2(camera.pixelWidth - margin, camera.pixelHeight - margin);
            if (from.x < min.x || from.x > max.x || from.y < min.y || from.y > max.y)
            {
                return position;
            }

            // The smallest step along the direction that reaches one of the four edges.
            var t = float.MaxValue;
            if (screenDirection.x > 0f) t = Mathf.Min(t, (max.x - from.x) / screenDirection.x);
            if (screenDirection.x < 0f) t = Mathf.Min(t, (min.x - from.x) / screenDirection.x);
            if (screenDirection.y > 0f) t = Mathf.Min(t, (max.y - from.y) / screenDirection.y);
            if (screenDirection.y < 0f) t = Mathf.Min(t, (min.y - from.y) / screenDirection.y);
            if (t == float.MaxValue)
            {
                return position;
            }

            var hit = from + screenDirection * t;
            return camera.ScreenToWorldPoint(new Vector3(hit.x, hit.y, from.z));
        }
    }
}
