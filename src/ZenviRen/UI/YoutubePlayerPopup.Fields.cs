using UnityEngine;

namespace ZenviRen.UI
{
    public partial class YoutubePlayerPopup
    {
        /// <summary>
        /// Turn the video's screen, and its full-screen frame, for a landscape video.
        /// </summary>
        [SerializeField]
        private NotchSupportHelper screenRotator;
        [SerializeField]
        private NotchSupportHelper fullScreenRotator;
    }
}
