using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// A colour as table data: its r, g, b and a parts from 0 to 1 (a defaults to 1).
    /// </summary>
    public class SerializableColor
    {
        [JsonProperty]
        public float r;
        [JsonProperty]
        public float g;
        [JsonProperty]
        public float b;
        [JsonProperty]
        public float a = 1f;

        public static explicit operator Color(SerializableColor color)
        {
            return new Color(color.r, color.g, color.b, color.a);
        }
    }
}
