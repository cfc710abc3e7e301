/*
 * Gives each subclass a registry of its declared values. Building a static field adds that
 * instance to a shared list and to a raw-value map, and every lookup first forces the subclass's
 * static initializer so those fields exist. FromRawValue returns the registered instance. For an
 * unknown string it builds a fresh instance through the constructor, and a per-thread flag keeps
 * that instance out of the registry. The JSON converter finds the closed EnumImpl base by
 * reflection and calls its static Values and FromRawValue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel
{
    /// <summary>
    /// A string-valued enumeration: each kind declares its values as static fields built through
    /// the protected constructor. FromRawValue also accepts a value that no field declares (card
    /// names come from data), and such a value is equal to any other instance with the same
    /// RawValue but is not listed in Values.
    /// </summary>
    [JsonConverter(typeof(EnumImplConverter))]
    public abstract class EnumImpl<T> where T : EnumImpl<T>
    {
        /// <summary>
        /// Holds instances in construction order, which for one subclass is the textual order of
        /// its static fields. Values and the converter's numeric form depend on this order. Each
        /// closed T has its own pair of collections.
        /// </summary>
        private static readonly List<T> declared = new List<T>();
        /// <summary>
        /// If two declarations share a raw value, the later one replaces the earlier one here, but
        /// both stay in declared.
        /// </summary>
        private static readonly Dictionary<string, T> byRawValue = new Dictionary<string, T>();

        /// <summary>
        /// This flag is set only around the reflective construction in FromRawValue. Because it is
        /// per thread, it never stops another thread's declarations from registering.
        /// </summary>
        [ThreadStatic]
        private static bool creatingUndeclared;

        public string RawValue { get; private set; }

        protected EnumImpl(string rawValue)
        {
            RawValue = rawValue;
            if (!creatingUndeclared)
            {
                // One lock on declared guards both collections.
                lock (declared)
                {
                    declared.Add((T)this);
                    byRawValue[rawValue] = (T)this;
                }
            }
        }

        public static IEnumerable<T> Values
        {
            get
            {
                // Without this, reading EnumImpl<MoneyType>.Values before any MoneyType field is
                // touched could find the lists empty, because the subclass's field initializers
                // would not have run yet.
                Initialize();
                lock (declared)
                {
                    // Returns a copy, so callers can enumerate it while other declarations
                    // register.
                    return declared.ToArray();
                }
            }
        }

        public static bool HasValue(string rawValue)
        {
            Initialize();
            lock (declared)
            {
                return rawValue != null && byRawValue.ContainsKey(rawValue);
            }
        }

        public static T FromRawValue(string rawValue)
        {
            Initialize();
            lock (declared)
            {
                T value;
                // A null raw value skips the lookup and falls through to a new unregistered
                // instance whose RawValue is null.
                if (rawValue != null && byRawValue.TryGetValue(rawValue, out value))
                {
                    return value;
                }
            }

            creatingUndeclared = true;
            try
            {
                // NonPublic lets this reach private constructors such as MoneyType's. The subclass
                // must have a constructor that takes a single string.
                return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { rawValue }, null);
            }
            finally
            {
                creatingUndeclared = false;
            }
        }

        private static void Initialize()
        {
            RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
        }

        public override bool Equals(object obj)
        {
            var other = obj as EnumImpl<T>;
            return !ReferenceEquals(other, null) && other.RawValue == RawValue;
        }

        public override int GetHashCode()
        {
            // A null RawValue hashes to 0, which matches Equals, where two null raw values compare
            // equal.
            return RawValue == null ? 0 : RawValue.GetHashCode();
        }

        public override string ToString()
        {
            return RawValue;
        }

        public static bool operator ==(EnumImpl<T> a, EnumImpl<T> b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.RawValue == b.RawValue;
        }

        public static bool operator !=(EnumImpl<T> a, EnumImpl<T> b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// Writes an EnumImpl value as its RawValue. Reads a string through FromRawValue, or a number
    /// as the index into the declared Values.
    /// </summary>
    public class EnumImplConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return FindEnumImplBase(objectType) != null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var rawValue = value.GetType().GetProperty("RawValue").GetValue(value, null);
            writer.WriteValue(rawValue);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var baseType = FindEnumImplBase(objectType);
            if (reader.TokenType == JsonToken.Integer)
            {
                var values = new List<object>();
                foreach (var value in (System.Collections.IEnumerable)baseType.GetProperty("Values").GetValue(null, null))
                {
                    values.Add(value);
                }
                // Indexes into Values in declaration order: for MoneyType, 0 reads as Gold and 4
                // as RareParticle. An index past the end throws.
                return values[Convert.ToInt32(reader.Value)];
            }

            var fromRawValue = baseType.GetMethod("FromRawValue", BindingFlags.Public | BindingFlags.Static);
            // Any other token is read as text, so an unknown name yields an unregistered instance
            // rather than an error.
            return fromRawValue.Invoke(null, new object[] { reader.Value.ToString() });
        }

        private static Type FindEnumImplBase(Type type)
        {
            // Walks up from the subclass, for example MoneyType, to the closed
            // EnumImpl<MoneyType>, whose static members hold the registry. A type with no such
            // base gives null.
            for (var t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(EnumImpl<>))
                {
                    return t;
                }
            }
            return null;
        }
    }
}
