/*
 * A video list row that shows a localized title, an optional thumbnail and a new-mark state, and
 * opens a YouTube player popup for its video when the play button is clicked.
 */
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.StateSelector;
using static ZenviRen.UI.Modal.ModalModule;
using ZenviRen.Sound;

namespace ZenviRen.UI
{
    public partial class VideoListItem : MVUIPartBehaviour
    {
        [SceneObject("./")] StateSelector_V3 stateSelector;
        [SceneObject("./Text_VideoTitleName")] Text videoTitleNameText;
        [SceneObject("./Button_Play")] Button playButton;

        string videoName;

        protected override void Awake()
        {
            base.Awake();

            playButton.onClick.AddListener(() =>
            {
                UISound.Cancel.PlayUISound(playButton.gameObject);
                Play();
            });
        }

        public void Init(string videoName, string localVideoName, string imageUrl, bool isNewMark = false)
        {
            // Kept for Play, which passes it as the popup's Name.
            this.videoName = videoName;
            videoTitleNameText.text = localVideoName;

            // A null or empty URL leaves the thumbnail unchanged.
            if(!imageUrl.IsNullOrEmpty())
            {
                this.thumbnailImage.SetImageUrl(imageUrl);
            }

            stateSelector.Set(!isNewMark ? "NewMarkOff" : "NewMarkOn");
        }

        private void Play()
        {
            new OpenYoutubePlayerPopup()
            {
                Name = videoName,
                UseFadeIn = true,
                UseFadeOut = true,
                OnComplete = () =>
                {
                    new CloseYoutubePlayerPopup().Dispatch();
                }
            }.Dispatch();
        }
    }
}
