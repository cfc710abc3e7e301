// Stand-in for Silvervine's SilvervineServerEngine.Timestamp (a point in time, milliseconds since 1970-01-01 UTC).
using System;
using Newtonsoft.Json;

namespace SilvervineServerEngine
{
    [JsonConverter(typeof(TimestampJsonConverter))]
    public struct Timestamp : IEquatable<Timestamp>, IComparable<Timestamp>
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static readonly Timestamp MinValue = new Timestamp(0);
        public static readonly Timestamp LongTimeAgo = FromDateTime(new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc), Timezone.UTC);

        public long RawValue { get; private set; }

        public Timestamp(long rawValue)
        {
            RawValue = rawValue;
        }

        /// <summary>
        /// dateTime is a wall-clock time in the given zone.
        /// </summary>
        public static Timestamp FromDateTime(DateTime dateTime, Timezone timezone)
        {
            var utc = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified) - timezone.Offset;
            return new Timestamp((utc.Ticks - Epoch.Ticks) / TimeSpan.TicksPerMillisecond);
        }

        /// <summary>
        /// The wall-clock time in the given zone (kind Utc for UTC).
        /// </summary>
        public DateTime ToDateTime(Timezone timezone)
        {
            var ticks = Epoch.Ticks + RawValue * TimeSpan.TicksPerMillisecond + timezone.Offset.Ticks;
            return new DateTime(ticks, timezone == Timezone.UTC ? DateTimeKind.Utc : DateTimeKind.Unspecified);
        }

        public static TimeSpan operator -(Timestamp a, Timestamp b) { return TimeSpan.FromMilliseconds(a.RawValue - b.RawValue); }
        public static Timestamp operator +(Timestamp a, TimeSpan span) { return new Timestamp(a.RawValue + (long)span.TotalMilliseconds); }
        public static Timestamp operator -(Timestamp a, TimeSpan span) { return new Timestamp(a.RawValue - (long)span.TotalMilliseconds); }
        public static bool operator <(Timestamp a, Timestamp b) { return a.RawValue < b.RawValue; }
        public static bool operator >(Timestamp a, Timestamp b) { return a.RawValue > b.RawValue; }
        public static bool operator <=(Timestamp a, Timestamp b) { return a.RawValue <= b.RawValue; }
        public static bool operator >=(Timestamp a, Timestamp b) { return a.RawValue >= b.RawValue; }
        public static bool operator ==(Timestamp a, Timestamp b) { return a.RawValue == b.RawValue; }
        public static bool operator !=(Timestamp a, Timestamp b) { return a.RawValue != b.RawValue; }

        public bool Equals(Timestamp other) { return RawValue == other.RawValue; }
        public override bool Equals(object obj) { return obj is Timestamp && Equals((Timestamp)obj); }
        public override int GetHashCode() { return RawValue.GetHashCode(); }
        public int CompareTo(Timestamp other) { return RawValue.CompareTo(other.RawValue); }
        public override string ToString() { return ToDateTime(Timezone.UTC).ToString("yyyy-MM-dd HH:mm:ss.fff") + "Z"; }
    }

    /// <summary>
    /// A Timestamp travels as its raw number.
    /// </summary>
    public class TimestampJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Timestamp) || objectType == typeof(Timestamp?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            return new Timestamp(Convert.ToInt64(reader.Value));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((Timestamp)value).RawValue);
        }
    }
}
