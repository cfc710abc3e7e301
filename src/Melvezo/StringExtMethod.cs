using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Melvezo
{
    public static class StringExtMethod
    {
        static readonly Regex numberPattern = new Regex(@"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");

        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static string Format(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// The string without prefix at its start; unchanged when it does not start with it.
        /// </summary>
        public static string RemovePrefix(this string str, string prefix)
        {
            return str.StartsWith(prefix, System.StringComparison.Ordinal) ? str.Substring(prefix.Length) : str;
        }

        /// <summary>
        /// The string without suffix at its end; unchanged when it does not end with it.
        /// </summary>
        public static string RemoveSuffix(this string str, string suffix)
        {
            return str.EndsWith(suffix, System.StringComparison.Ordinal) ? str.Substring(0, str.Length - suffix.Length) : str;
        }

        /// <summary>
        /// The characters from startIndex up to endIndex, that one excluded.
        /// </summary>
        public static string SubstringByIndex(this string str, int startIndex, int endIndex)
        {
            return str.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// The first length characters.
        /// </summary>
        public static string FromLeft(this string str, int length)
        {
            return str.Substring(0, length);
        }

        /// <summary>
        /// Reads the numbers of "x,y", "(x, y)" and the like; missing ones are 0.
        /// </summary>
        public static Vector2 ToVector2(this string str)
        {
            var v = ParseNumbers(str, 2);
            return new Vector2(v[0], v[1]);
        }

        public static Vector3 ToVector3(this string str)
        {
            var v = ParseNumbers(str, 3);
            return new Vector3(v[0], v[1], v[2]);
        }

        public static Vector4 ToVector4(this string str)
        {
            var v = ParseNumbers(str, 4);
            return new Vector4(v[0], v[1], v[2], v[3]);
        }

        /// <summary>
        /// Four numbers are x, y, z, w; three are Euler angles in degrees.
        /// </summary>
        public static Quaternion ToQuaternion(this string str)
        {
            var matches = numberPattern.Matches(str ?? string.Empty);
            var v = ParseNumbers(str, 4);
            if (matches.Count == 3)
                return Quaternion.Euler(v[0], v[1], v[2]);
            return new Quaternion(v[0], v[1], v[2], v[3]);
        }

        /// <summary>
        /// The number the string holds, or defaultValue when it holds none.
        /// </summary>
        public static int ToInt(this string str, int defaultValue = 0)
        {
            int value;
            return int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static long ToLong(this string str, long defaultValue = 0)
        {
            long value;
            return long.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The enum value of that name; an unknown name throws.
        /// </summary>
        public static T Parse<T>(this string str) where T : struct, System.Enum
        {
            return (T)System.Enum.Parse(typeof(T), str);
        }

        /// <summary>
        /// Creates the folders a file path needs.
        /// </summary>
        public static void AssurePath(this string path)
        {
            var directory = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                System.IO.Directory.CreateDirectory(directory);
        }

        static float[] ParseNumbers(string str, int count)
        {
            var result = new float[count];
            if (str == null)
                return result;
            var matches = numberPattern.Matches(str);
            for (int i = 0; i < count && i < matches.Count; ++i)
                result[i] = float.Parse(matches[i].Value, CultureInfo.InvariantCulture);
            return result;
        }
    }

    public static class StringBuilderExtMethod
    {
        /// <summary>
        /// Appends count spaces.
        /// </summary>
        public static StringBuilder Indent(this StringBuilder sb, int count)
        {
            return sb.Append(' ', count);
        }

        /// <summary>
        /// Puts "prefix/" in front: "Close" under "Popup" gives "Popup/Close".
        /// </summary>
        public static StringBuilder InsertHierarchyPrefix(this StringBuilder sb, string prefix)
        {
            return sb.Insert(0, prefix + "/");
        }
    }

    public static class Separator
    {
        public static readonly char[] DOT_SEPARATORS = { '.' };
        public static readonly char[] DIRECTORY_SEPARATORS = { '/', '\\' };
    }
}
