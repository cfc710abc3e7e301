using System;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
    /// <summary>
    /// An account's offset from UTC, kept by the server in minutes: the zone its days are counted
    /// in.
    /// </summary>
    [JsonConverter(typeof(TimezoneOffsetConverter))]
    public class TimezoneOffset
    {
        public int Minutes { get; private set; }

        public Timezone Timezone { get { return Timezone.FromOffset(TimeSpan.FromMinutes(Minutes)); } }

        public TimezoneOffset(int minutes)
        {
            Minutes = minutes;
        }
    }

    /// <summary>
    /// A TimezoneOffset travels as its number of minutes.
    /// </summary>
    public class TimezoneOffsetConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TimezoneOffset);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            return new TimezoneOffset(Convert.ToInt32(reader.Value));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((TimezoneOffset)value).Minutes);
        }
    }
}
