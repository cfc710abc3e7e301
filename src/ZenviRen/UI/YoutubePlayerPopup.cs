/*
 * Plays a named YouTube video inside a popup, looking up its id, orientation, fit, subtitle
 * settings and length by name, then showing the player. Play builds five callbacks (init, start,
 * complete, load error, retry) and hands them to PlayInternal, which sizes a render texture,
 * configures the video player and subtitles, and rebinds the player's events before starting it.
 * Skip, a safety timer and natural completion all end the video through the player's finished
 * event, whose handler is guarded to run once per playback. In horizontal mode, Update flips the
 * rotated screens by 180 degrees when the device's accelerometer shows it was turned over.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public partial class YoutubePlayerPopup : BasePopup
    {
        [SerializeField]
        private Image background;
        [SerializeField]
        private RawImage rawImage;
        [SerializeField]
        private YoutubePlayer youtubePlayer;
        [SerializeField]
        private Image loadingIcon;
        [SerializeField]
        private Button skipButton;
        [SerializeField]
        private Toggle fullscreenToggle;
        [SerializeField]
        private YoutubeSubtitlesReader subtitles;

        /// <summary>
        /// Temporary texture the video renders into; kept between plays and reused while its size
        /// still matches, released on destroy.
        /// </summary>
        private RenderTexture renderTexture;

        private bool verticalMode;
        private Tween horizontalRotateTween;
        private bool fitInside;

        public void Play(string name, bool useFadeIn, bool useFadeOut, Action onPreFinish, Action onFinish)
        {
            string id;
            bool isVertical;
            bool isFitInside;
            string subtitleLang;
            Color subtitleColor;
            float length;
            // An unknown name returns before anything is opened, so neither onPreFinish nor
            // onFinish is ever invoked.
            bool result = YoutubeDataRepository.TryGetDataByName(name, out id, out isVertical, out isFitInside, out subtitleLang, out subtitleColor, out length);
            if (!result)
            {
                return;
            }

            // Captured by the start and complete callbacks so the completion fade can cancel the
            // safety timer once the video has ended.
            Tween safetyEnd = null;

            PlayInternal(id, isVertical, isFitInside, subtitleLang, subtitleColor,
                helper =>
                {
                    // On Init
                    helper.background.color = new Color(0f, 0f, 0f, 0f);
                    helper.background.DOFade(1f, 0.3f);

                    // With fade-in the image starts fully transparent, otherwise opaque black, and
                    // tweens to white over 0.3 s; a white tint shows the texture with its own
                    // colours.
                    helper.rawImage.color = new Color(0, 0, 0, useFadeIn ? 0f : 1f);
                    helper.rawImage.DOColor(Color.white, 0.3f);

                    helper.loadingIcon.SetActive(true);
                    helper.loadingIcon.color = new Color(1f, 1f, 1f, 0f);
                    helper.loadingIcon.DOFade(1f, 0.1f);
                },
                helper =>
                {
                    // On Start
                    helper.loadingIcon.DOFade(0f, 0.1f)
                        .OnComplete(() => { helper.loadingIcon.SetActive(false); });

                    SoundModule.MuteForVideo();

                    // The safety timer calls Skip two seconds after the expected end, in case the
                    // finished event never arrives.
                    if (length <= 0f)
                    {
                        var videoPlayer = helper.youtubePlayer.videoPlayer;
                        var videoPlayer2 = helper.youtubePlayer.videoPlayer;

                        // Without a stored length the duration is estimated from frames: 900
                        // frames at 30 fps gives 30 s, so Skip is scheduled at 32 s.
                        float time = (float)videoPlayer.frameCount / videoPlayer.frameRate;
                        float time2 = (float)videoPlayer2.frameCount / videoPlayer2.frameRate;

                        if (time2 < time && videoPlayer2.url != string.Empty)
                        {
                            time = time2;
                        }

                        safetyEnd = DOVirtualEx.DelayedCallFix(time + 2f, Skip);
                    }
                    else
                    {
                        // A stored length of 45 s schedules Skip at 47 s.
                        safetyEnd = DOVirtualEx.DelayedCallFix(length + 2f, Skip);
                    }
                },
                helper =>
                {
                    // On Complete

                    onPreFinish?.Invoke();

                    // With fade-out both layers fade to transparent; otherwise they stay opaque
                    // and the image tweens to black.
                    helper.background.DOFade(useFadeOut ? 0f : 1f, 0.3f);

                    helper.rawImage.DOColor(new Color(0, 0, 0, useFadeOut ? 0f : 1f), 0.3f)
                        .OnComplete(() =>
                        {
                            // The timer is killed only after the 0.3 s fade completes, and only
                            // while it is still active and running; when it has already fired
                            // Skip, the finished handler's guard keeps completion from repeating.
                            if (safetyEnd != null && safetyEnd.IsActive() && safetyEnd.IsPlaying())
                            {
                                safetyEnd.Kill();
                            }

                            onFinish?.Invoke();
                        });

                    // Runs immediately, not after the fade, pairing with MuteForVideo in the start
                    // callback.
                    SoundModule.UnMuteForVideo();
                },
                helper =>
                {
                    // Network Error
                    onFinish?.Invoke();
                },
                helper =>
                {
                    // Retry
                    helper.youtubePlayer.RetryPlayYoutubeVideo();
                });

            Open();
        }

        private void PlayInternal(string youtubeId, bool isVertical, bool isFitInside, string subtitleLang, Color subtitleColor,
            Action<YoutubePlayerPopup> onInit = null,
            Action<YoutubePlayerPopup> onStart = null,
            Action<YoutubePlayerPopup> onComplete = null,
            Action<YoutubePlayerPopup> onLoadError = null,
            Action<YoutubePlayerPopup> onOtherError = null)
        {
            verticalMode = isVertical;
            fitInside = isFitInside;

            var rectTransform = GetComponent<RectTransform>();
            var rect = rectTransform.rect;

            // Sizes are rounded up, so a 1079.5-unit rect gives a 1080-pixel texture.
            int width = Mathf.CeilToInt(rect.width);
            int height = Mathf.CeilToInt(rect.height);

            // Horizontal videos turn both rotators by -90 degrees and take the texture size from
            // the rotated full-screen rect instead of the popup's own rect.
            if (!isVertical)
            {
                screenRotator.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                screenRotator.ForceHorizontal = true;

                fullScreenRotator.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                fullScreenRotator.ForceHorizontal = true;

                rectTransform = fullScreenRotator.GetComponent<RectTransform>();
                rect = rectTransform.rect;

                width = Mathf.CeilToInt(rect.width);
                height = Mathf.CeilToInt(rect.height);
            }

            screenRotator.transform.localScale = Vector3.one;
            fullScreenRotator.transform.localScale = Vector3.one;

            if (renderTexture != null)
            {
                // A texture that was lost or no longer matches the target size is released and a
                // new one is requested below.
                if (!renderTexture.IsCreated() || renderTexture.width != width || renderTexture.height != height)
                {
                    RenderTexture.ReleaseTemporary(renderTexture);
                    renderTexture = null;
                }
            }

            if (renderTexture == null)
            {
                renderTexture = RenderTexture.GetTemporary(width, height);
            }

            renderTexture.hideFlags = HideFlags.HideAndDontSave;
            rawImage.texture = renderTexture;
            rawImage.transform.localScale = Vector3.one;

            youtubePlayer.videoPlayer.renderMode = VideoRenderMode.RenderTexture;
            youtubePlayer.videoPlayer.targetTexture = renderTexture;
            // FitInside letterboxes the whole frame; FitOutside fills the area and crops.
            youtubePlayer.videoPlayer.aspectRatio = isFitInside ? VideoAspectRatio.FitInside : VideoAspectRatio.FitOutside;

            // The background is shown behind letterboxed or horizontal video and hidden for
            // vertical video that fills the screen.
            if (isFitInside || !isVertical)
            {
                background.SetActive(true);
                background.transform.localScale = Vector3.one;
            }
            else
            {
                background.SetActive(false);
            }

            youtubePlayer.videoControllerCanvas = rawImage.canvas.gameObject;
            youtubePlayer.mainCamera = rawImage.canvas.worldCamera;

            skipButton.onClick.AddListener(Skip);

            // The toggle is shown only for fit-inside videos with notch support enabled, since
            // ChangeFullscreen ignores other videos.
            fullscreenToggle.SetActive(isFitInside && NotchSupport.Enabled);
            fullscreenToggle.onValueChanged.AddListener(ChangeFullscreen);

            youtubePlayer.youtubeUrl = $"https://www.youtube.com/watch?v={youtubeId}";

            if (!subtitleLang.IsNullOrEmpty())
            {
                subtitles.SetActive(true);
                subtitles.uiSubtitle.text = string.Empty;
                // Subtitles use the default font for the current target language, and the text is
                // cleared so a previous video's last line is not shown.
                subtitles.uiSubtitle.font = FontManager.FindFont(FontEnum.Default, LocalizationDataRepository.TargetLanguage);
                subtitles.uiSubtitle.color = subtitleColor;
                subtitles.langCode = subtitleLang;
                subtitles.videoID = youtubeId;
                subtitles.LoadSubtitle();
                // The layout is refreshed here and again on video start, once the player is
                // running.
                subtitles.GetComponent<RelativeLayout>().UpdateNow();
            }
            else
            {
                subtitles.SetActive(false);
            }

            // Listeners from an earlier Play are removed so callbacks do not stack across repeated
            // plays.
            youtubePlayer.OnVideoStarted.RemoveAllListeners();
            youtubePlayer.OnVideoFinished.RemoveAllListeners();
            youtubePlayer.OnYoutubeUrlAreNotReady.RemoveAllListeners();
            youtubePlayer.OnYoutubeError.RemoveAllListeners();

            // These flags are captured per call, so each playback runs onStart and onComplete at
            // most once even if the events fire again.
            bool alreadyStartCalled = false;
            if (onStart != null)
            {
                youtubePlayer.OnVideoStarted.AddListener(() =>
                {
                    if (!alreadyStartCalled)
                    {
                        alreadyStartCalled = true;
                        subtitles.GetComponent<RelativeLayout>().UpdateNow();
                        onStart(this);
                    }
                });
            }

            bool alreadyFinishedCalled = false;
            if (onComplete != null)
            {
                youtubePlayer.OnVideoFinished.AddListener(() =>
                {
                    if (!alreadyFinishedCalled)
                    {
                        alreadyFinishedCalled = true;
                        onComplete(this);
                    }
                });
            }

            if (onLoadError != null)
            {
                youtubePlayer.OnYoutubeUrlAreNotReady.AddListener(()
                    => onLoadError(this));
            }

            if (onOtherError != null)
            {
                youtubePlayer.OnYoutubeError.AddListener(()
                    => onOtherError(this));
            }

            // Init runs before the player starts, so the fades and loading icon are in place
            // before the first frame.
            onInit?.Invoke(this);
            youtubePlayer.Start();
        }

        public void ChangeFullscreen(bool fullscreen)
        {
            // Only fit-inside videos react; for others the aspect ratio set in PlayInternal stays.
            if (!fitInside)
            {
                return;
            }

            if (fullscreen)
            {
                youtubePlayer.videoPlayer.aspectRatio = VideoAspectRatio.FitOutside;
            }
            else
            {
                youtubePlayer.videoPlayer.aspectRatio = VideoAspectRatio.FitInside;
            }
        }

        /// <summary>
        /// Ending is routed through the finished event so the complete callback's fade and onFinish
        /// run the same way as at a natural end.
        /// </summary>
        public void Skip()
        {
            if (youtubePlayer == null)
            {
                return;
            }

            youtubePlayer.Stop();
            youtubePlayer.OnVideoFinished.Invoke();
            Close();
        }

        private void Update()
        {
            // Vertical videos never rotate; the check also waits until any rotation tween has
            // finished.
            if (verticalMode)
            {
                return;
            }

            if (horizontalRotateTween != null && horizontalRotateTween.IsPlaying())
            {
                return;
            }

            Vector3 g = Input.acceleration;
            Quaternion q = fullScreenRotator.transform.localRotation;

            // A negative dot product below -0.9 means gravity points almost opposite to the
            // rotated screen's down, so the device was turned over and both rotators swing from
            // 270 to 90 degrees over 0.25 s, or back from 90 to -90.
            if (q.eulerAngles.z.Approximately(270f) && Vector3.Dot(q * Vector3.down, g) < -0.9f)
            {
                horizontalRotateTween = fullScreenRotator.transform.DORotateQuaternion(Quaternion.Euler(0f, 0f, 90f), 0.25f);
                screenRotator.transform.DORotateQuaternion(Quaternion.Euler(0f, 0f, 90f), 0.25f);
            }
            else if (q.eulerAngles.z.Approximately(90f) && Vector3.Dot(q * Vector3.down, g) < -0.9f)
            {
                horizontalRotateTween = fullScreenRotator.transform.DORotateQuaternion(Quaternion.Euler(0f, 0f, -90f), 0.25f);
                screenRotator.transform.DORotateQuaternion(Quaternion.Euler(0f, 0f, -90f), 0.25f);
            }
        }

        protected override void OnDestroy()
        {
            // Returns the temporary texture to Unity's pool before the base popup teardown.
            if (renderTexture != null)
            {
                RenderTexture.ReleaseTemporary(renderTexture);
            }

            base.OnDestroy();
        }
    }
}
