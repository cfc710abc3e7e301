/*
 * Holds the retry, download-and-play and download confirm windows, each tagged with its scene path
 * under AssetBundleWaiting.
 */
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
	partial class DownloadConfirmWindowController
	{
		[SceneObject("AssetBundleWaiting/RetryConfirmWindow")]
		private GameObject retryWindow;
		[SceneObject("AssetBundleWaiting/DownloadAndPlayConfirmWindow")]
		private GameObject playWindow;
		[SceneObject("AssetBundleWaiting/DownloadConfirmWindow")]
		private GameObject window;
	}
}
