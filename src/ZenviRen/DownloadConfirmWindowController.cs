/*
 * Module that shows the download-related dialogs as request handlers. Each coroutine shows a
 * window and fills localized texts. It then waits for one of two AssistClick messages, sets the
 * status selector, hides the window and replies. Message handlers pick the rating logo by country
 * code and switch the selector between the logo and progress views. They also track a play-button
 * flag, set by LoadingProgressController messages, which picks the Android progress texts.
 * FileSizeToText formats sizes for these texts.
 */
using UnityEngine.UI;
using UnityEngine;
using ZenviRen.UI.StateSelector;
using System.Collections;
using Melvezo;
using ZenviRen.UI;
using ZenviRen.Localization;
using ZenviRen.Presentation;

namespace ZenviRen
{
	partial class DownloadConfirmWindowController : Melvezo.Module
	{
        [SceneObject("AssetBundleWaiting/RetryConfirmWindow/Description")]
        private Text retryDescriptionText;
        [SceneObject("AssetBundleWaiting/RetryConfirmWindow/Action")]
        private Text retryActionText;

        [SceneObject("AssetBundleWaiting/DownloadConfirmWindow/TitleText")]
		private Text titleText;
		[SceneObject("AssetBundleWaiting/DownloadConfirmWindow/DescriptionText")]
		private Text descriptionText;
		[SceneObject("AssetBundleWaiting/DownloadAndPlayConfirmWindow/TitleText")]
		private Text playTitleText;
		[SceneObject("AssetBundleWaiting/DownloadAndPlayConfirmWindow/DescriptionText")]
		private Text playDescriptionText;
		[SceneObject("AssetBundleWaiting/StatusSelector/PlayButton")]
		private Button playButton;
		[SceneObject("AssetBundleWaiting/StatusSelector")]
		private ZenviRen.UI.StatusSelector selector;
		[SceneObject("AssetBundleWaiting/StatusSelector/TitleText")]
		private Text progresstitleText;
		[SceneObject("AssetBundleWaiting/StatusSelector/TextComment")]
		private Text progressCommentText;
        [SceneObject("AssetBundleWaiting/Contents/NotchSupport/ClassifyLogoGroup")]
        private StateSelector_V3 classifyLogoGroupStateSelector;

        /// <summary>
        /// Starts true. The EnablePlayButton and DisablePlayButton handlers set it, and only the
        /// Android download handler reads it.
        /// </summary>
        bool isEnabledPlayButton = true;

        public class DownloadConfirmRequest : Melvezo.SuccessRequestBase
		{
			/// <summary>
			/// Formatted by FileSizeToText, which treats it as a byte count.
			/// </summary>
			public long DownloadSize = 0;
		}
        public class RetryConfirmRequest : Melvezo.SuccessRequestBase
        {
            public string RetryMessage;
        }

        public class PlayWithDownloadingRequest : Melvezo.SuccessRequestBase
        {
            public long DownloadSize = 0;
            /// <summary>
            /// Carries the user's choice back to the requester, separately from the request's
            /// result.
            /// </summary>
            [Reply]
            public bool PlayWithDownloading = false;
        }
        public class DownloadRequest_iOS : Melvezo.SuccessRequestBase
		{
			public long DownloadSize = 0;
		}
		public class DownloadRequest_Android : Melvezo.SuccessRequestBase
		{
			public long DownloadSize = 0;
		}

		public class ShowClassifyLogoGroup : Melvezo.MessageBase
		{
			public string CountryCode;
		}
		
		public class SwitchToLogo : Melvezo.MessageBase
		{}

		public class SwitchToProgress : Melvezo.MessageBase
		{}

        // message : 인터넷 연결 확인 팝업에서 다시 시도를 요청 
        [RequestHandler]
        IEnumerator RetryConfirmRequest_Handler(DownloadConfirmWindowController.RetryConfirmRequest req)
        {
            retryWindow.SetActive(true);
			retryDescriptionText.CheckDefaultFont().text = req.RetryMessage;
			retryActionText.SetTextTranslator("Text/StartScene/DownloadConfirmWindow/RetryDescription");
            var msg = WaitFor.Messages()
                    .Kind<MVUIMessage.AssistClick>("RetryConfirmWindow/Confirm")
                    .Kind<MVUIMessage.AssistClick>("RetryConfirmWindow/Cancel");
            yield return msg;
            // The result is true only for Confirm. Cancel replies false.
            var result = msg.Message.Filter.Equals("RetryConfirmWindow/Confirm");
            retryWindow.SetActive(false);
            yield return Exit.ReplyResult(req, result);
        }

        [RequestHandler]
        IEnumerator DownloadAndPlayConfirmRequest_Handler(DownloadConfirmWindowController.PlayWithDownloadingRequest req)
        {
			Debug.Log("### DownloadAndPlayConfirmRequest_Handler");
			playWindow.SetActive(true);

			playTitleText.SetTextTranslator("Text/Download/DownloadAndPlayPopup/Title");
			playDescriptionText.SetTextTranslator("Text/Download/DownloadSize/Description", DownloadConfirmWindowController.FileSizeToText(req.DownloadSize));
			
			var msg = WaitFor.Messages()
					.Kind<MVUIMessage.AssistClick>("DownloadAndPlayConfirmWindow/DownloadAndPlay")
					.Kind<MVUIMessage.AssistClick>("DownloadAndPlayConfirmWindow/Play");
			yield return msg;
			// The selector goes to Default whichever button was pressed.
			selector.Set("Default");

            // True means DownloadAndPlay and false means Play. The reply result below is always
            // true, so callers must read PlayWithDownloading to learn the choice.
            bool result = msg.Message.Filter.Equals("DownloadAndPlayConfirmWindow/DownloadAndPlay");
            req.PlayWithDownloading = result;
			playWindow.SetActive(false);

			// The funnel report is sent after either button.
			new ReportFunnelMessage()
			{
				FunnelInfo = "Play_Start"
			}.Dispatch();

			yield return Exit.ReplyResult(req, true);

		}

		[RequestHandler]
		IEnumerator DownloadConfirmRequest_Handler(DownloadConfirmWindowController.DownloadConfirmRequest req)
		{
			Debug.Log("### DownloadConfirmRequest_Handler");
			window.SetActive(true);

			titleText.SetTextTranslator("Text/Download/Request/Title");
			descriptionText.SetTextTranslator("Text/Download/DownloadSize/Description", DownloadConfirmWindowController.FileSizeToText(req.DownloadSize));
			// The progress title and comment are filled before the click, so they are already in
			// place when the selector switches to the progress view.
			progresstitleText.SetTextTranslator("Text/Download/NowDownloading/Title");
			progressCommentText.SetTextTranslator("Text/Download/DownloadSize/Description", DownloadConfirmWindowController.FileSizeToText(req.DownloadSize));

			var msg = WaitFor.Messages()
					.Kind<MVUIMessage.AssistClick>("DownloadConfirmWindow/Confirm")
					.Kind<MVUIMessage.AssistClick>("DownloadConfirmWindow/Cancel");
			yield return msg;
			// The selector is chosen by platform after either button, including Cancel.
			if (UnityPlatform.IsForAndroid)
				selector.Set("Android");
			else if (UnityPlatform.IsForIOS)
				selector.Set("IOS");
			else
				selector.Set("Default");
			var result = msg.Message.Filter.Equals("DownloadConfirmWindow/Confirm");
			window.SetActive(false);
			yield return Exit.ReplyResult(req, result);
		}

		[RequestHandler]
		IEnumerator AdditionalDownloadRequest_Handler(DownloadConfirmWindowController.DownloadRequest_iOS req)
		{
			Debug.Log("### AdditionalDownloadRequest_Handler");
			window.SetActive(true);

			titleText.SetTextTranslator("Text/Download/Request/Title");
			descriptionText.SetTextTranslator("Text/Download/DownloadSize/Description", DownloadConfirmWindowController.FileSizeToText(req.DownloadSize));
			progresstitleText.SetTextTranslator("Text/Download/AddDownload/Title_aos01");
			progressCommentText.SetTextTranslator("Text/Download/DownloadSize/Description",  DownloadConfirmWindowController.FileSizeToText(req.DownloadSize));

			var msg = WaitFor.Messages()
					.Kind<MVUIMessage.AssistClick>("DownloadConfirmWindow/Confirm")
					.Kind<MVUIMessage.AssistClick>("DownloadConfirmWindow/Cancel");
			yield return msg;
			// Unlike the general confirm handler, this one sets the selector to IOS without
			// checking the platform.
			selector.Set("IOS");
			var result = msg.Message.Filter.Equals("DownloadConfirmWindow/Confirm");
			window.SetActive(false);
			yield return Exit.ReplyResult(req, result);
		}

		[RequestHandler]
		IEnumerator AndroidDownloadRequest_Handler(DownloadConfirmWindowController.DownloadRequest_Android req)
		{
			Debug.Log("### AndroidDownloadRequest_Handler");
			window.SetActive(true);

			titleText.SetTextTranslator("Text/Download/Request/Title");

			// On Android the confirm description uses the AddDownload key instead of the
			// DownloadSize key.
			descriptionText.SetTextTranslator("Text/Download/AddDownload/Description", DownloadConfirmWindowController.FileSizeToText(req.DownloadSize));


			var msg = WaitFor.Messages()
					.Kind<MVUIMessage.AssistClick>("DownloadConfirmWindow/Confirm")
					.Kind<MVUIMessage.AssistClick>("DownloadConfirmWindow/Cancel");
			yield return msg;
            selector.Set("Android");
            var result = msg.Message.Filter.Equals("DownloadConfirmWindow/Confirm");
			Debug.Log("### AndroidDownloadRequest_Handler Confirm");
			// The progress texts depend on the last Enable/DisablePlayButton message received.
			// With the button enabled, the AddDownload title and description are used. Otherwise
			// the same keys as the iOS handler are used.
			if (this.isEnabledPlayButton)
            {
				progresstitleText.SetTextTranslator("Text/Download/AddDownload/Title");
				progressCommentText.SetTextTranslator("Text/Download/AddDownload/Description", DownloadConfirmWindowController.FileSizeToText(req.DownloadSize));
			}
            else
            {
				progresstitleText.SetTextTranslator("Text/Download/AddDownload/Title_aos01");
				progressCommentText.SetTextTranslator("Text/Download/DownloadSize/Description", DownloadConfirmWindowController.FileSizeToText(req.DownloadSize));
			}

			window.SetActive(false);
			yield return Exit.ReplyResult(req, result);
        }

		[Handler]
		void OnRequestGetCountryCode(ShowClassifyLogoGroup msg)
        {
			// Matching is exact and case-sensitive, so "kr", an unknown code or null all select
			// Default.
			switch (msg.CountryCode)
            {
				case "KR":
					this.classifyLogoGroupStateSelector.Set("LogoKR");
					break;
				case "TW":
					this.classifyLogoGroupStateSelector.Set("LogoTW");
					break;
				default:
					this.classifyLogoGroupStateSelector.Set("Default");
					break;
			}
        }

		[Handler]
		void OnEnablePlayButton(LoadingProgressController.EnablePlayButton msg)
        {
			Debug.Log("### EnablePlayButton");
			this.isEnabledPlayButton = true;
        }

		[Handler]
		void OnDisablePlayButton(LoadingProgressController.DisablePlayButton msg)
		{
			Debug.Log("### DisablePlayButton");
			this.isEnabledPlayButton = false;
		}


		[Handler]
		void OnHandle(SwitchToLogo msg)
		{
			this.selector.Set("Default");
		}

		[Handler]
		void OnHandle(SwitchToProgress msg)
		{
			Debug.Log("### SwitchToProgress");
			// The play button is hidden on Android and iOS builds and shown only on other
			// platforms.
			if (UnityPlatform.IsForAndroid)
			{
				selector.Set("Android");
				playButton.SetActive(false);
			}
			else if (UnityPlatform.IsForIOS)
			{
				selector.Set("IOS");
				playButton.SetActive(false);
			}
			else
			{
				selector.Set("Default");
				playButton.SetActive(true);
            }
        }

		/// <summary>
		/// Keeps dividing by 1024 while the value is at least 1024 and a larger suffix remains,
		/// then prints up to two decimals in the current culture. For example, 1536 gives "1.5 KB",
		/// 5000000 gives 4882.8125 KB and then "4.77 MB", and 1023 stays "1023 B".
		/// </summary>
		public static string FileSizeToText(long fileSize)
		{
			string[] SIZE_SUFFIX = { "B", "KB", "MB", "GB", "TB" };

			double decimalValue = fileSize;
			int order = 0;
			
			// The order is capped at TB, so larger sizes are shown as multiples of TB, for example
			// "2048 TB". Negative sizes never enter the loop and keep the "B" suffix.
			while ((decimalValue >= 1024) && (order < SIZE_SUFFIX.Length - 1))
			{
				order++;
				decimalValue = decimalValue / 1024;
			}

			return string.Format("{0:0.##} {1}", decimalValue, SIZE_SUFFIX[order]);
		}



	}
}
