using System;

namespace ZenviRen.Localization
{
    public static class LanguageEx
    {
        /// <summary>
        /// Every language, in the order of their values.
        /// </summary>
        public static readonly Language[] Values = (Language[])Enum.GetValues(typeof(Language));

        public static int Count { get { return Values.Length; } }

        /// <summary>
        /// The language's locale code, as CultureInfo takes it and as locale-keyed texts are keyed.
        /// </summary>
        public static string ToLocaleCode(this Language language)
        {
            switch (language)
            {
                case Language.Korean: return "ko-KR";
                case Language.Traditional_Chinese: return "zh-TW";
                case Language.Simplified_Chinese: return "zh-CN";
                case Language.Japanese: return "ja-JP";
                case Language.German: return "de-DE";
                case Language.Spanish: return "es-ES";
                case Language.French: return "fr-FR";
                case Language.Thai: return "th-TH";
                case Language.Portuguese: return "pt-BR";
                default: return "en-US";
            }
        }

        /// <summary>
        /// Whether the language puts spaces between words; Chinese, Japanese and Thai don't.
        /// </summary>
        public static bool IsWordSpacingLanguage(this Language language)
        {
            switch (language)
            {
                case Language.Traditional_Chinese:
                case Language.Simplified_Chinese:
                case Language.Japanese:
                case Language.Thai:
                    return false;
                default:
                    return true;
            }
        }
    }
}
