using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// The picture laid over an event's banner, keyed by the event's link target: a bundled
    /// image, placed at Offset and scaled by Scale from its native size.
    /// </summary>
    public class EventModeDecorationData
    {
        public string ImagePath;
        public Vector3 Offset;
        public float Scale = 1f;
    }
}
