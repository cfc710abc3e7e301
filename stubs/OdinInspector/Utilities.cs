// Stand-in for Odin's Sirenix.Utilities extension methods that the game calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        // Calls the action on every element, in order, and hands the source back.
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
            return source;
        }
    }

    public static class MemberInfoExtensions
    {
        // The value of a field or property of obj (null for a static member).
        public static object GetMemberValue(this MemberInfo member, object obj)
        {
            if (member is FieldInfo field) return field.GetValue(obj);
            if (member is PropertyInfo property) return property.GetValue(obj, null);
            throw new ArgumentException("Can't get the value of a " + member.GetType().Name);
        }
    }
}
