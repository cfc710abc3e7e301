/*
 * Shows a scrollable list of videos from the "VideoHub" category, each with a thumbnail and a
 * title. Awake makes the background and the close button play the cancel sound and close the
 * popup, and hides the template item. Initialize then clones the template once for each category
 * entry and opens the popup. Each entry's key is the video URL and its value is a localization key
 * for the title.
 */
#pragma warning disable 0414 // private tag
#pragma warning disable 0169 // unused member
#pragma warning disable CS0108 // hides inherited member
#pragma warning disable CS0414 // assigned but never used

using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;

namespace ZenviRen.UI.Modal
{
    public class VideoHubPopup : BasePopup
    {
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
        [SceneObject("./Button_Close")] private Button closeButton;
        [SceneObject("./VideoItem")] private VideoListItem listItemSample;
        [SceneObject("./ScrollRect")] private ScrollRect scrollRect;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
                Close();
            });
            closeButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Cancel, closeButton.gameObject);
                Close();
            });

            // The template stays inactive so only its clones show; each clone is activated on
            // creation.
            listItemSample.SetActive(false);
        }

        /// <summary>
        /// Existing clones are never removed, so each call adds another full set of items.
        /// </summary>
        public void Initialize()
        {
            InitScrollItem();
            Open();
        }

        private void InitScrollItem()
        {
            // Resets the content to y = -50 before filling, keeping its x and z.
            scrollRect.content.localPosition = scrollRect.content.localPosition.OverrideY(-50);

            var sympathyVideos = YoutubeDataRepository.GetListByCategory("VideoHub");
            foreach (var item in sympathyVideos)
            {
                var instance = Instantiate(listItemSample, scrollRect.content.transform);
                instance.SetActive(true);

                string url = item.Key;
                string titleLocalizeKey = item.Value;

                // Thumbnails are always requested at the Mq size.
                string thumbnailUrl = YoutubeDataRepository.FindThumbnailUrl(url, ZenviRen.Data.YoutubeDataRepository.ThumbnailSize.Mq);
                // If the entry has no localization key, the raw URL is shown as the title.
                string titleText = url;
                if (!titleLocalizeKey.IsNullOrEmpty())
                {
                    titleText = LocalizationDataRepository.TranslateText(titleLocalizeKey);
                }
                instance.Init(url, titleText, thumbnailUrl, false);
            }
        }
    }
}
