/*
 * Per-locale pair of regex strings, NameRegex and InputRegex.
 */
namespace ZenviRen.Data
{
    public class NameRegexData
    {
        public string Locale { get; set; }
        public string NameRegex { get; set; }
        
        public string InputRegex { get; set; }
    }
}
