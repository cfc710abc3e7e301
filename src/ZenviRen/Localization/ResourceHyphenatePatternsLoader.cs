using IxmeZa;
using NHyphenator;

namespace ZenviRen.Localization
{
    /// <summary>
    /// A language's hyphenation patterns and exception words, from the text resources
    /// Hyphenation/&lt;Language&gt;_Patterns and Hyphenation/&lt;Language&gt;_Exceptions. A
    /// language is supported when its patterns are there.
    /// </summary>
    public class ResourceHyphenatePatternsLoader : IHyphenatePatternsLoader
    {
        const string PATH = "Hyphenation/";

        readonly Language language;

        public ResourceHyphenatePatternsLoader(Language language)
        {
            this.language = language;
        }

        public static bool IsSupport(Language language)
        {
            return BundleResources.LoadText(PatternsPath(language)) != null;
        }

        public string LoadPatterns()
        {
            return BundleResources.LoadText(PatternsPath(language));
        }

        public string LoadExceptions()
        {
            return BundleResources.LoadText(PATH + language + "_Exceptions") ?? string.Empty;
        }

        static string PatternsPath(Language language)
        {
            return PATH + language + "_Patterns";
        }
    }
}
