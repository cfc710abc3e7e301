using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// The videos the game plays from YouTube, by name: the video's ID, how it is shown, its
    /// subtitles and its length (0: the clip's own), and the list it is offered in (Category) with
    /// the localization key of its title.
    /// </summary>
    public class YoutubeDataRepository
    {
        /// <summary>
        /// The thumbnail images YouTube serves for a video.
        /// </summary>
        public enum ThumbnailSize
        {
            Default,
            Mq,
            Hq,
            Sd,
            MaxRes,
        }

        [JsonObject(MemberSerialization.Fields)]
        public class YoutubeData
        {
            public readonly string Id;
            public readonly bool IsVertical;
            public readonly bool IsFitInside;
            /// <summary>
            /// The subtitles' language code; empty shows none.
            /// </summary>
            public readonly string SubtitleLang;
            public readonly string SubtitleColor;
            public readonly float Length;
            public readonly string Category;
            public readonly string TitleKey;
        }

        private readonly Dictionary<string, YoutubeData> youtubeDataTable;

        public YoutubeDataRepository()
        {
            youtubeDataTable = BundleResources.LoadEncodedJson<Dictionary<string, YoutubeData>>("Data/YoutubeData")
                               ?? new Dictionary<string, YoutubeData>();
        }

        /// <summary>
        /// False for a name with no row. SubtitleColor is an HTML color ("#RRGGBB"), white when
        /// unset or unreadable.
        /// </summary>
        public bool TryGetDataByName(string name, out string id, out bool isVertical, out bool isFitInside, out string subtitleLang, out Color subtitleColor, out float length)
        {
            YoutubeData data;
            if (name == null || !youtubeDataTable.TryGetValue(name, out data))
            {
                id = null;
                isVertical = false;
                isFitInside = false;
                subtitleLang = null;
                subtitleColor = Color.white;
                length = 0f;
                return false;
            }
            id = data.Id;
            isVertical = data.IsVertical;
            isFitInside = data.IsFitInside;
            subtitleLang = data.SubtitleLang;
            if (data.SubtitleColor.IsNullOrEmpty() || !ColorUtility.TryParseHtmlString(data.SubtitleColor, out subtitleColor))
            {
                subtitleColor = Color.white;
            }
            length = data.Length;
            return true;
        }

        /// <summary>
        /// The videos of a list in table order: each one's name and the localization key of its
        /// title.
        /// </summary>
        public List<KeyValuePair<string, string>> GetListByCategory(string category)
        {
            return youtubeDataTable.Where(x => x.Value.Category == category)
                .Select(x => new KeyValuePair<string, string>(x.Key, x.Value.TitleKey))
                .ToList();
        }

        /// <summary>
        /// The thumbnail of a video given by its name or by its watch link ("...watch?v=ID").
        /// </summary>
        public string FindThumbnailUrl(string nameOrUrl, ThumbnailSize size)
        {
            YoutubeData data;
            string id;
            if (nameOrUrl != null && youtubeDataTable.TryGetValue(nameOrUrl, out data))
            {
                id = data.Id;
            }
            else
            {
                id = nameOrUrl ?? string.Empty;
                int index = id.IndexOf("v=");
                if (index >= 0)
                {
                    id = id.Substring(index + 2);
                    int end = id.IndexOf('&');
                    if (end >= 0)
                        id = id.Substring(0, end);
                }
            }
            string file;
            switch (size)
            {
                case ThumbnailSize.Mq: file = "mqdefault.jpg"; break;
                case ThumbnailSize.Hq: file = "hqdefault.jpg"; break;
                case ThumbnailSize.Sd: file = "sddefault.jpg"; break;
                case ThumbnailSize.MaxRes: file = "maxresdefault.jpg"; break;
                default: file = "default.jpg"; break;
            }
            return $"https://img.youtube.com/vi/{id}/{file}";
        }
    }
}
