// Stand-in for Unity's UnityEngine.ScriptableObject: data objects made with CreateInstance.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + (type != null ? type.Name : "null") + " couldn't be created because it is not a ScriptableObject type or it is abstract.");
                return null;
            }
            var so = (ScriptableObject)EngineCore.CreateInstance(type);
            SerializedDefaults.Fill(so);
            EngineCore.RegisterScriptableObject(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
