// Stand-in for Unity's Android Java bridge: the stand-in is no Android player, so using it throws.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new UnityException("AndroidJavaObject is not supported on this platform: " + className);
        }

        public void Dispose() {}
        public void Call(string methodName, params object[] args) { throw NotSupported(); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NotSupported(); }
        public void CallStatic(string methodName, params object[] args) { throw NotSupported(); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { throw NotSupported(); }
        public FieldType Get<FieldType>(string fieldName) { throw NotSupported(); }
        public void Set<FieldType>(string fieldName, FieldType val) { throw NotSupported(); }
        public FieldType GetStatic<FieldType>(string fieldName) { throw NotSupported(); }

        static Exception NotSupported() { return new UnityException("AndroidJavaObject is not supported on this platform"); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) {}
    }
}
