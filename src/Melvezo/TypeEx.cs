/*
 * Reflection helpers for attributes, interfaces and log text, plus a generic swap and float range
 * helpers. Number's methods take min first, value second and max third.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Melvezo
{
    public static class TypeEx
    {
        public static readonly Type[] ZERO_TYPE_ARRAY = new Type[0];

        public static bool HasAttribute(this Type type, Type attributeType)
        {
            // Passing false means attributes declared only on base types do not count.
            return type.IsDefined(attributeType, false);
        }

        public static bool HasInterface(this Type type, Type interfaceType)
        {
            // A type does not count as having itself; given a class instead of an interface, this
            // is also true for subclasses.
            return type != interfaceType && interfaceType.IsAssignableFrom(type);
        }

        public static T GetAttribute<T>(this MemberInfo member, bool inherit = true) where T : Attribute
        {
            // Null when the member has none.
            return (T)Attribute.GetCustomAttribute(member, typeof(T), inherit);
        }

        /// <summary>
        /// "Type.Method(ParamType)", for logs.
        /// </summary>
        public static string DumpString(this MethodInfo method)
        {
            var parameters = string.Join(", ", method.GetParameters().Select(p => p.ParameterType.Name));
            // Parameters give short type names, while the declaring type gives its full name, so
            // Foo(int) on Melvezo.A gives "Melvezo.A.Foo(Int32)".
            return method.DeclaringType.FullName + "." + method.Name + "(" + parameters + ")";
        }

        public static string DumpString(this IEnumerable items, string separator)
        {
            var sb = new StringBuilder();
            bool first = true;
            foreach (var item in items)
            {
                // The separator goes only between items, so an empty sequence gives an empty
                // string.
                if (!first)
                    sb.Append(separator);
                sb.Append(item);
                first = false;
            }
            return sb.ToString();
        }

        /// <summary>
        /// The items that are a T, as T.
        /// </summary>
        public static IEnumerable<T> SelectCastable<T>(this IEnumerable items)
        {
            foreach (var item in items)
            {
                // Nulls are dropped, since null never passes the is test.
                if (item is T)
                    yield return (T)item;
            }
        }
    }

    public static class Util
    {
        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }
    }

    public static class Number
    {
        /// <summary>
        /// value limited to [min, max]; the arguments go min, value, max.
        /// </summary>
        public static float Clamp(float min, float value, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// value's place in [min, max] carried over to [outMin, outMax]: (-1, 0, 1, 0, 1) gives 0.5.
        /// </summary>
        public static float Proportion(float min, float value, float max, float outMin, float outMax)
        {
            // Example (0, 5, 10, 100, 200) gives 100 + 5/10 × 100 = 150; values outside [min, max]
            // extrapolate.
            return outMin + (value - min) / (max - min) * (outMax - outMin);
        }
    }
}
