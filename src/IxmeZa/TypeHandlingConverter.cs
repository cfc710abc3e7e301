using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxmeZa
{
    /// <summary>
    /// Reads and writes objects of T's subclasses as JSON objects that name their class in a
    /// "$type" property (the class name alone, e.g. "ShowText"). The classes are looked up among
    /// T's concrete subclasses in T's assembly.
    /// </summary>
    public class TypeHandlingConverter<T> : JsonConverter where T : class
    {
        const string TYPE_PROPERTY = "$type";

        static readonly Dictionary<string, Type> types = typeof(T).Assembly.GetTypes()
            .Where(type => typeof(T).IsAssignableFrom(type) && !type.IsAbstract)
            .GroupBy(type => type.Name)
            .ToDictionary(group => group.Key, group => group.First());

        readonly JsonSerializer serializer;

        public TypeHandlingConverter() : this(new JsonSerializerSettings())
        {
        }

        /// <summary>
        /// The settings the objects' own fields are read and written with.
        /// </summary>
        public TypeHandlingConverter(JsonSerializerSettings settings)
        {
            serializer = JsonSerializer.Create(settings);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var json = JObject.Load(reader);
            var typeName = (string)json[TYPE_PROPERTY];
            Type type;
            if (typeName == null || !types.TryGetValue(typeName, out type))
                throw new JsonSerializationException(string.Format("Unknown {0}: {1}", typeof(T).Name, typeName));
            json.Remove(TYPE_PROPERTY);
            return json.ToObject(type, this.serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var json = JObject.FromObject(value, this.serializer);
            json.AddFirst(new JProperty(TYPE_PROPERTY, value.GetType().Name));
            json.WriteTo(writer);
        }
    }
}
