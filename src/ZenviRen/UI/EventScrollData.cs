using UnityEngine;
using ZenviRen.Protocol;

namespace ZenviRen.UI
{
    /// <summary>
    /// A card of the event list: the news item it shows, its cover and decoration pictures when
    /// loaded from the web (else the bundled cover at DefaultCoverImagePath), and its new mark.
    /// </summary>
    public class EventScrollData : IScrollItemData
    {
        public EventNewsItem EventNewsItem { get; set; }
        public Texture2D CoverImageTexture { get; set; }
        public Texture2D DecoIamgeTexture { get; set; }
        public string DefaultCoverImagePath { get; set; }
        public bool IsNewMark { get; set; }
        public bool IsDailyStage { get; set; }
    }
}
