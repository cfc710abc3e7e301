using System;

#if NETFX_CORE
    using Newtonsoft.Json_UWP;
#else
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
# endif

using EvtaRel.Duel.Execution;
using Melvezo;
namespace EvtaRel.Duel
{
    /// <summary>
    /// Namespace를 바꿀때 서로 Assembly를 다르게 갖는 것을 방어
    /// </summary>
    public class IgnoreAssemblySerializationBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName);

            if (type != null && !IsBindable(type))
            {
                throw new JsonSerializationException("Type is not allowed for deserialization: " + typeName);
            }

            return type;
        }

        private static bool IsBindable(Type type)
        {
            if (type.IsArray)
            {
                return IsBindable(type.GetElementType());
            }

            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                foreach (var argument in type.GetGenericArguments())
                {
                    if (!IsBindable(argument))
                    {
                        return false;
                    }
                }

                var definition = type.GetGenericTypeDefinition();
                return definition.Assembly == typeof(IgnoreAssemblySerializationBinder).Assembly
                    || definition.Namespace == "System.Collections.Generic";
            }

            return type.IsPrimitive
                || type == typeof(string)
                || type.Assembly == typeof(IgnoreAssemblySerializationBinder).Assembly;
        }
    }

    public class ExecutionFactory
    {
        static readonly string executionNamespacePath = "EvtaRel.Duel.Execution.";

        static readonly JsonSerializerSettings jset= new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto
                ,
                Binder = new IgnoreAssemblySerializationBinder()
        };

        internal static IExecution Create(DuelExecutionItem ex)
        {
            return Create(ex.name, ex.data);
        }

        public static IExecution Create(string name, string data)
        {
            var t = Type.GetType(executionNamespacePath + name);

            if (t == null)
            {
                return null;
            }

            var ret = JsonConvert.DeserializeObject(data, t, jset) as IExecution;

            if (ret == null)
            {
                UnityEngine.Debug.Log(data);
            } 

            return ret;
        }
    }
}
