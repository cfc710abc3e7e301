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
    }
}
