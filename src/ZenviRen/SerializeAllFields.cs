/*
 * Serializes any object graph with Newtonsoft.Json, using a resolver that includes every instance
 * field and non-indexer property, public or not. Type names are written for all objects.
 * ConvertToJson returns JSON text, indented by default, and ConvertToBase64Encoded writes BSON
 * into a memory stream and returns its bytes as Base64.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Serialization;

namespace ZenviRen
{
    public static class SerializeAllFields
    {
        public static string ConvertToJson(object o, bool indented = true)
        {
            // TypeNameHandling.All adds $type entries, so a reader using the same settings can
            // recreate the concrete types.
            var setting = new JsonSerializerSettings
            {
                ContractResolver = new AllFieldsContractResolver(),
                TypeNameHandling = TypeNameHandling.All
            };

            if (indented)
                setting.Formatting = Formatting.Indented;

            return JsonConvert.SerializeObject(o, setting);
        }

        public static string ConvertToBase64Encoded(object o, bool indented = true)
        {
            var jsonSerializer = new JsonSerializer
            {
                ContractResolver = new AllFieldsContractResolver(),
                TypeNameHandling = TypeNameHandling.All
            };

            using (var ms = new MemoryStream())
            using (var writer = new BsonWriter(ms))
            {
                jsonSerializer.Serialize(writer, o);

                var str = Convert.ToBase64String(ms.ToArray());
                return str;
            }
        }
    }

    public class AllFieldsContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Builds the member list from reflection rather than from attributes or public visibility.
        /// Indexers are left out because they need arguments. Readable and Writable are forced on,
        /// so private fields and getter-only properties are written and can be read back.
        /// </summary>
        protected override IList<JsonProperty> CreateProperties(Type type,
                                                                MemberSerialization memberSerialization)
        {
            var props = type
                        .GetProperties(System.Reflection.BindingFlags.Public |
                                       System.Reflection.BindingFlags.NonPublic |
                                       System.Reflection.BindingFlags.Instance)
                        .Where(p => p.GetIndexParameters().Length == 0)
                        .Select(p => CreateProperty(p, memberSerialization))
                        .Union(type
                               .GetFields(System.Reflection.BindingFlags.Public |
                                          System.Reflection.BindingFlags.NonPublic |
                                          System.Reflection.BindingFlags.Instance)
                               .Select(f => CreateProperty(f, memberSerialization)))
                        .ToList();
            props.ForEach(p =>
            {
                p.Writable = true;
                p.Readable = true;
            });
            return props;
        }
    }

}
