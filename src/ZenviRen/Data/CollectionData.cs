using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZenviRen.Protocol;

namespace ZenviRen.Data
{
    /// <summary>
    /// A collection of the card book: its kind, its name and its cards ("A/B/C" in the table).
    /// </summary>
    public class CollectionData
    {
        [JsonProperty] public CollectionType Type;
        [JsonProperty] public string Name;
        [JsonProperty("CardNameList")] public string CardNames;

        /// <summary>
        /// The collection's name in the card book.
        /// </summary>
        [JsonIgnore]
        public string DisplayNameKey
        {
            get { return "Text/CardBook/Collection/" + Name; }
        }

        [JsonIgnore]
        public List<string> CardNameList
        {
            get { return string.IsNullOrEmpty(CardNames) ? new List<string>() : CardNames.Split('/').ToList(); }
        }
    }
}
