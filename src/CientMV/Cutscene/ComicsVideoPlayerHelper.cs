/*
 * Video player for comics cutscenes. When the base helper raises WhenNotEnoughSpace, it dispatches
 * a MoveToNextPage graph message so the page is skipped. While the component is enabled, it hides
 * the download indicator and shows it again on disable.
 */
using UnityEngine;
using UnityEngine.Video;

using ZenviRen.Cutscene;
using ZenviRen;
using static ZenviRen.BackgroundDownloadIndicatorModule;

namespace CientMV.Cutscene
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(VideoPlayer))]
	public class ComicsVideoPlayerHelper : VideoPlayerHelper
	{
		private void SkipComicsPage()
		{
			(new OnGraphStartMessage()).Dispatch("MoveToNextPage");
		}

		private void Awake()
		{
			WhenNotEnoughSpace += SkipComicsPage;
			AwakeInternal();
		}

		private void OnEnable()
		{
			(new VisibleIndicatorMessage() { Visible = false }).Dispatch(null);
		}

		private void OnDisable()
		{
			(new VisibleIndicatorMessage() { Visible = true }).Dispatch(null);
		}
	}
}
