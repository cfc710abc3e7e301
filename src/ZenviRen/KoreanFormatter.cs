using System;
using System.Globalization;

namespace ZenviRen
{
    /// <summary>
    /// The format provider of translated texts. A format item whose format is a Korean particle,
    /// either form of 은/는, 이/가, 을/를, 과/와 or 으로/로, writes the value followed by the form
    /// that fits its last syllable: string.Format(CurrentInfo, "{0:을} 얻었다", "카드") gives
    /// "카드를 얻었다". After a value not ending in a Hangul syllable both forms are written, as
    /// "을(를)". Other formats are applied as usual.
    /// </summary>
    public class KoreanFormatter : IFormatProvider, ICustomFormatter
    {
        public static readonly KoreanFormatter CurrentInfo = new KoreanFormatter();

        /// <summary>
        /// Each particle as written after a final consonant, then after a vowel.
        /// </summary>
        static readonly string[,] particles =
        {
            { "은", "는" },
            { "이", "가" },
            { "을", "를" },
            { "과", "와" },
            { "으로", "로" },
        };

        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            string value;
            var formattable = arg as IFormattable;
            int particle = FindParticle(format);
            if (particle < 0 && formattable != null)
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            value = formattable != null ? formattable.ToString(null, CultureInfo.CurrentCulture) : Convert.ToString(arg, CultureInfo.CurrentCulture);
            if (particle < 0)
                return value;

            char last = value.Length > 0 ? value[value.Length - 1] : ' ';
            if (last < '가' || last > '힣')
                return value + particles[particle, 0] + "(" + particles[particle, 1] + ")";

            int finalConsonant = (last - '가') % 28;
            // 으로/로: a final ㄹ takes 로, as a vowel does.
            bool afterVowel = finalConsonant == 0 || (particle == 4 && finalConsonant == 8);
            return value + particles[particle, afterVowel ? 1 : 0];
        }

        static int FindParticle(string format)
        {
            if (string.IsNullOrEmpty(format))
                return -1;
            for (int i = 0; i < particles.GetLength(0); i++)
            {
                if (format == particles[i, 0] || format == particles[i, 1])
                    return i;
            }
            return -1;
        }
    }
}
