using System;

namespace Melvezo
{
    /// <summary>
    /// Enum values from their names; an unknown name throws.
    /// </summary>
    public static class EnumEx
    {
        public static object Parse(Type enumType, string name, bool ignoreCase)
        {
            return Enum.Parse(enumType, name, ignoreCase);
        }

        public static T Parse<T>(string name, bool ignoreCase = false) where T : struct, Enum
        {
            return (T)Enum.Parse(typeof(T), name, ignoreCase);
        }

        /// <summary>
        /// True when name is one of the enum's names.
        /// </summary>
        public static bool IsParsable(Type enumType, string name, bool ignoreCase)
        {
            object value;
            return Enum.TryParse(enumType, name, ignoreCase, out value) && Enum.IsDefined(enumType, value);
        }
    }
}
