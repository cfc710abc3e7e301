/*
 * Module that drives the asset-bundle loading screen. On registration it shows the canvas, clears
 * the texts, empties both bars and makes the play button non-interactive. Three handlers for
 * AssetBundleModule progress messages then update the label, percentage text and bars, and each
 * one re-enables the canvas. EnablePlayButton and DisablePlayButton show or hide the play button.
 * DownloadConfirmWindowController also listens to these messages for its own flag.
 */
using UnityEngine.UI;
using UnityEngine;
using ZenviRen.AssetBundle;
using Melvezo;
using System;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;

namespace ZenviRen
{
    class LoadingProgressController : Melvezo.Module
    {
        [SceneObject("AssetBundleWaiting/StatusSelector/PlayButton")]
        private Button playButton;
        [SceneObject("AssetBundleWaiting/LoadingProgressGroup")]
        private Canvas canvas;
        [SceneObject("AssetBundleWaiting/LoadingProgressGroup/FileName")]
        private Text fileNameText;
        [SceneObject("AssetBundleWaiting/LoadingProgressGroup/Description")]
        private Text descriptionText;
        [SceneObject("AssetBundleWaiting/LoadingProgressGroup/ProgressText")]
        private Text progressText;
        [SceneObject("AssetBundleWaiting/LoadingProgressGroup/FileProgressBar")]
        private RectTransform fileProgressBar;
        [SceneObject("AssetBundleWaiting/LoadingProgressGroup/AllProgressBar")]
        private RectTransform allProgressBar;

        public class EnablePlayButton : Melvezo.MessageBase { }
        public class DisablePlayButton : Melvezo.MessageBase { }

        public override void OnRegistered()
        {
            base.OnRegistered();
            this.Init();
        }

        void Init()
        {
            canvas.enabled = true;
            // The button stays unusable until an EnablePlayButton message arrives.
            playButton.interactable = false;

            fileNameText.CheckDefaultFont().text = string.Empty;
            descriptionText.CheckDefaultFont().text = string.Empty;
            progressText.CheckDefaultFont().text = string.Empty;

            // Bars show progress through their local X scale, where 0 is empty and 1 is full.
            this.fileProgressBar.SetLocalScaleX(0);
            this.allProgressBar.SetLocalScaleX(0);
        }

        [Handler]
        void DownloadProgressHandler(ZenviRen.AssetBundle.AssetBundleModule.DownloadProgress progressMsg)
        {
            canvas.enabled = true;
            string baseText = LocalizationDataRepository.TranslateText("Text/StartScene/AssetBundleDownloading");
            // A non-empty description from the message replaces the translated default label.
            fileNameText.CheckDefaultFont().text = !progressMsg.DescriptionText.IsNullOrEmpty() ? progressMsg.DescriptionText : baseText;
            // For example, 512 of 2048 downloaded gives "25%" and an overall bar scale of 0.25.
            // The division is float, so a TotalSize of 0 produces a non-finite value rather than
            // an exception.
            progressText.CheckDefaultFont().text = string.Format("{0:0.##}%", (progressMsg.DownloadedSize * 100) / (float)progressMsg.TotalSize);
            this.allProgressBar.SetLocalScaleX((float)progressMsg.DownloadedSize / (float)progressMsg.TotalSize);
            // Download progress reports only the overall amount, so the per-file bar is kept
            // empty.
            this.fileProgressBar.SetLocalScaleX(0);
        }

        [Handler]
        void CopyIncludedAssetBundleHandler(ZenviRen.AssetBundle.AssetBundleModule.InitializeProgress copyingMsg)
        {
            canvas.enabled = true;
            string baseText = LocalizationDataRepository.TranslateText("Text/StartScene/AssetBundleInitializing");
            fileNameText.CheckDefaultFont().text = !copyingMsg.DescriptionText.IsNullOrEmpty() ? copyingMsg.DescriptionText : baseText;
            // For example, 3 of 12 bundles copied gives "25%". The file bar is left as it was.
            progressText.CheckDefaultFont().text = string.Format("{0:0.##}%", (copyingMsg.CurrentCount * 100) / (float)copyingMsg.TotalCount);
            this.allProgressBar.SetLocalScaleX((float)copyingMsg.CurrentCount / (float)copyingMsg.TotalCount);
        }

        [Handler]
        void LoadingProgressHandler(ZenviRen.AssetBundle.AssetBundleModule.LoadingProgress loadingMsg)
        {
            canvas.enabled = true;
            string baseText = LocalizationDataRepository.TranslateText("Text/StartScene/AssetBundleLoading");
            fileNameText.CheckDefaultFont().text = !loadingMsg.DescriptionText.IsNullOrEmpty() ? loadingMsg.DescriptionText : baseText;
            var value = (float)loadingMsg.CurrentLoadingCount / (float)loadingMsg.TotalLoadingCount;
            // With 0 of 0 items, 0/0 is NaN and is shown as a full bar at "100%". For example, 3
            // of 4 gives 0.75, which is shown as "75%".
            value = !(float.IsNaN(value)) ? value : 1.0f;
            progressText.CheckDefaultFont().text = string.Format("{0:0.##}%", value * 100f);
            // Loading progress drives the per-file bar, while the overall bar keeps its last
            // value.
            this.fileProgressBar.SetLocalScaleX(value);
        }

        [Handler]
        void Handler(EnablePlayButton msg)
        {
            playButton.SetActive(true);
            playButton.interactable = true;
        }
        [Handler]
        void Handler(DisablePlayButton msg)
        {
            playButton.interactable = false;
            playButton.SetActive(false);
        }


        string PathExceptFileName(string path)
        {
            // If there is no separator (-1) or the separator is the first character, the whole
            // path is returned. Otherwise the separator index is passed to FromLeft.
            int k = path.LastIndexOfAny(Separator.DIRECTORY_SEPARATORS);
            if (k <= 0)
            {
                return path;
            }

            return path.FromLeft(k);
        }

    }
}
