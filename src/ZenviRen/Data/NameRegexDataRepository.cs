/*
 * Loads name regex entries keyed by locale at construction. GetData indexes the dictionary
 * directly, so an unknown locale throws KeyNotFoundException; callers that need a safe lookup can
 * use NameRegexDictionary with TryGetValue.
 */
using System.Collections.Generic;
using IxmeZa;

namespace ZenviRen.Data
{
    public class NameRegexDataRepository
    {
        private readonly string dataPath = "Data/NameRegexData";

        public NameRegexDataRepository()
        {
            NameRegexDictionary = BundleResources.LoadEncodedJson<Dictionary<string, NameRegexData>>(dataPath);
        }

        public Dictionary<string, NameRegexData> NameRegexDictionary { get; private set; }

        public NameRegexData GetData(string locale)
        {
            return NameRegexDictionary[locale];
        }
    }
}
