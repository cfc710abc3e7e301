using System;
using System.Reflection;

namespace Melvezo
{
    /// <summary>
    /// Target and method of a handler. Two delegates made from the same method and object are not
    /// Equal as delegates of different types, so handlers are matched by these two instead.
    /// </summary>
    public struct DelegateInfo
    {
        public object Target;
        public MethodInfo Method;

        public DelegateInfo(Delegate dg)
        {
            Target = dg.Target;
            Method = dg.Method;
        }

        public DelegateInfo(object target, MethodInfo method)
        {
            Target = target;
            Method = method;
        }

        public bool Matches(object target, MethodInfo method)
        {
            if (!ReferenceEquals(Target, target))
                return false;
            return SameMethod(Method, method);
        }

        public static bool SameMethod(MethodInfo a, MethodInfo b)
        {
            if (a == b)
                return true;
            if (a == null || b == null)
                return false;
            return a.MethodHandle == b.MethodHandle && a.DeclaringType == b.DeclaringType;
        }
    }
}
