// Stand-in for Unity's Android Java bridge: a plain device whose Java side does nothing. Calls return
// their type's default (an object-typed result is a blank Java object), and a field reads back what was
// set on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, object> s_StaticFields = new Dictionary<string, object>();

        readonly string m_ClassName;
        readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public void Dispose() {}

        static T Default<T>()
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new AndroidJavaObject(typeof(T).Name);
            return default(T);
        }

        // A field that was never set reads as its default; a blank object once read stays the field's value.
        static T Read<T>(Dictionary<string, object> fields, string key)
        {
            if (fields.TryGetValue(key, out object value) && value is T t)
                return t;
            T created = Default<T>();
            if (created != null)
                fields[key] = created;
            return created;
        }

        public void Call(string methodName, params object[] args) {}
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Default<ReturnType>(); }
        public void CallStatic(string methodName, params object[] args) {}
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Default<ReturnType>(); }
        public FieldType Get<FieldType>(string fieldName) { return Read<FieldType>(m_Fields, fieldName); }
        public void Set<FieldType>(string fieldName, FieldType val) { m_Fields[fieldName] = val; }
        public FieldType GetStatic<FieldType>(string fieldName) { return Read<FieldType>(s_StaticFields, m_ClassName + "." + fieldName); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) {}
    }
}
