using System;
using Newtonsoft.Json;
using UnityEngine;

namespace IxmeZa
{
    /// <summary>
    /// A Color as an HTML colour string: "#RRGGBB", "#RRGGBBAA" (or the short forms) or a colour
    /// name; written as "#RRGGBBAA".
    /// </summary>
    public class ColorJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Color);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Color color;
            if (reader.Value == null || !ColorUtility.TryParseHtmlString(reader.Value.ToString(), out color))
                throw new JsonSerializationException(string.Format("Not a colour: {0}", reader.Value));
            return color;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue("#" + ColorUtility.ToHtmlStringRGBA((Color)value));
        }
    }
}
