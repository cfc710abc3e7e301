/*
 * Counts calendar days for a border type that a content chooses. FromTimestamp turns a moment into
 * a day number, and ToTimestamp turns that number back into the moment the day starts. The border
 * type is instantiated once per TBorder and supplies both the time-of-day shift and whether the
 * user's zone is ignored. Equality, ordering, hashing and JSON all use Days alone.
 */
using System;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
    /// <summary>
    /// A day of the game's calendar: the days since 1970-01-01, where a day begins at the
    /// border's time of day in the user's timezone (or in UTC, when the border says so). Stored
    /// as that number of days.
    /// </summary>
    [JsonConverter(typeof(EpochDateConverter))]
    public struct EpochDate<TBorder> : IEquatable<EpochDate<TBorder>>, IComparable<EpochDate<TBorder>>
        where TBorder : IEpochDateBorder, new()
    {
        /// <summary>
        /// The Unspecified kind keeps this as plain calendar arithmetic; the zone is supplied
        /// separately by ZoneOf.
        /// </summary>
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
        static readonly TBorder Border = new TBorder();

        public int Days { get; private set; }

        public EpochDate(int days)
        {
            Days = days;
        }

        public static EpochDate<TBorder> FromTimestamp(Timestamp timestamp, TimezoneOffset timezoneOffset)
        {
            // Subtracting BorderTime makes a day that begins at, say, 04:00 count as starting at
            // midnight, so the division into whole days lines up.
            var local = timestamp.ToDateTime(ZoneOf(timezoneOffset)) - Border.BorderTime;
            // Uses Floor rather than a cast, so moments before a day start land on the previous
            // day. A local time 6 hours before the epoch gives -0.25 days, which floors to -1,
            // where a cast would give 0.
            return new EpochDate<TBorder>((int)Math.Floor((local - Epoch).TotalDays));
        }

        /// <summary>
        /// The moment the day begins.
        /// </summary>
        public Timestamp ToTimestamp(TimezoneOffset timezoneOffset)
        {
            return Timestamp.FromDateTime(Epoch.AddDays(Days) + Border.BorderTime, ZoneOf(timezoneOffset));
        }

        static Timezone ZoneOf(TimezoneOffset timezoneOffset)
        {
            // A null offset falls back to UTC.
            return Border.UseUTC || timezoneOffset == null ? Timezone.UTC : timezoneOffset.Timezone;
        }

        public bool Equals(EpochDate<TBorder> other) { return Days == other.Days; }
        public override bool Equals(object obj) { return obj is EpochDate<TBorder> && Equals((EpochDate<TBorder>)obj); }
        public override int GetHashCode() { return Days; }
        public int CompareTo(EpochDate<TBorder> other) { return Days.CompareTo(other.Days); }
        public override string ToString() { return Days.ToString(); }

        public static bool operator ==(EpochDate<TBorder> a, EpochDate<TBorder> b) { return a.Days == b.Days; }
        public static bool operator !=(EpochDate<TBorder> a, EpochDate<TBorder> b) { return a.Days != b.Days; }
        public static bool operator <(EpochDate<TBorder> a, EpochDate<TBorder> b) { return a.Days < b.Days; }
        public static bool operator >(EpochDate<TBorder> a, EpochDate<TBorder> b) { return a.Days > b.Days; }
        public static bool operator <=(EpochDate<TBorder> a, EpochDate<TBorder> b) { return a.Days <= b.Days; }
        public static bool operator >=(EpochDate<TBorder> a, EpochDate<TBorder> b) { return a.Days >= b.Days; }
    }

    /// <summary>
    /// An EpochDate travels as its number of days.
    /// </summary>
    public class EpochDateConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(EpochDate<>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null converts to 0 and so reads as day 0.
            return Activator.CreateInstance(objectType, Convert.ToInt32(reader.Value));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((int)value.GetType().GetProperty("Days").GetValue(value));
        }
    }
}
