/*
 * Drives playback of one comics page. In legacy mode it plays child PlayableAnimation components
 * one after another; otherwise it uses a PlayableDirectorHelper when a PlayableDirector is
 * present. Initialize must run before PreparePlay and Play, because it collects the animations,
 * the helper and the ComicsCut panels. In normal mode, Play runs the page animations and fires its
 * completion callback once. In zoom mode, Play skips the animations to their end and moves the
 * comics camera cut by cut, and OnNext advances to the following cut.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Melvezo;
using DG.Tweening;
using IxmeZa;

using System.Linq;
using ZenviRen;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.Cutscene
{
	using EffectType = Presentation.Transition.EffectType;
	public partial class ComicsPage : MonoBehaviour
	{
		public bool IsPlaying { get; private set; } = false;

		public bool UseTouchToNext => useTouchToNext;
		public bool UseTouchTracking => useTouchTracking;
		public bool IsStopSkip => isStopSkip;
		public bool IsShowUI => isShowUI;
		public EffectType TransitionType
		{
			get
			{
				// A per-page forced transition wins. Otherwise the global type replaces the page's
				// own type when global transitions are enabled.
				if (forceUsePageTransition) return transitionType;

				return GlobalComicsPageProperties.UseGlobalTransitionType ? GlobalComicsPageProperties.GlobalTransitionType : transitionType;
			}
		}
		/// <summary>
		/// Zoom mode needs at least one ComicsCut panel.
		/// </summary>
		public bool IsZoomable => (cuts.Count > 0);

		public void Initialize()
		{
			if (isLegacy)
			{
				// completedAnimCount is both the number of finished animations and the index of
				// the next animation to play.
				completedAnimCount = 0;
				foreach (var anim in transform.GetComponentsInChildren<PlayableAnimation>())
				{
					anim.Evaluate(0f);
					animations.Add(anim);
				}
			}
			else
			{
				if (gameObject.GetComponent<UnityEngine.Playables.PlayableDirector>() != null)
				{
					helper = gameObject.GetOrAddComponent<Presentation.PlayableDirectorHelper>();
					helper.Evaluate();
				}
			}

			foreach (var cut in gameObject.GetComponentsInChildren<ComicsCut>())
			{
				cuts.Add(cut);
			}
		}

		public void PreparePlay(bool zoomMode)
		{
			IsPlaying = false;
			this.zoomMode = IsZoomable ? zoomMode : false;

			if (zoomMode)
			{
				// Zoom starts from the first cut with every panel darkened; ZoomCut then lights
				// the current one.
				currentCutIndex = 0;
				foreach (ComicsCut cut in cuts) cut.FadeOut();
			}
			else
			{
				foreach (ComicsCut cut in cuts) cut.FadeIn();
			}
		}

		public void SetTransitionType(EffectType transitionType)
		{
			this.transitionType = transitionType;
		}

		// Legacy Animation Component
		private void OnPerAnimComplete()
		{
			++completedAnimCount;
			// When the last animation finishes, the page completes; otherwise the next animation
			// starts with this same callback. For example, with 3 animations, the third completion
			// brings the count to 3 and ends the page.
			if (completedAnimCount == animations.Count)
			{
				OnPagePlayComplete();
			}
			else
			{
				animations[completedAnimCount].Play(OnPerAnimComplete);
			}
		}

		private void OnPagePlayComplete()
		{
			if (onComplete != null)
			{
				onComplete();
				// Clearing the callback after calling it means it fires at most once per Play.
				onComplete = null;
			}

			IsPlaying = false;
		}

		public void Play(Action onComplete_ = null, Action onCutShowedInZoomMode = null)
		{
			// Repeated calls are ignored while playing; OnPagePlayComplete clears the flag.
			if (IsPlaying) return;

			IsPlaying = true;
			onComplete = onComplete_;
			onCutShowed = onCutShowedInZoomMode;

			if (zoomMode)
			{
				if (isLegacy)
				{
					// In legacy zoom mode all animations start together without callbacks, and the
					// camera zooms at once; the Skip call below then jumps them to their end.
					foreach (var anim in animations)
					{
						anim.Play(null);
					}
					ZoomCut();
				}
				else
				{
					if (helper != null)
					{
						// With a director, the first zoom waits for the director's completion plus
						// a 0.1 second delay.
						helper.SetOnComplete(() =>
						{
							DOTween.Sequence()
								.SetDelay(0.1f)
								.OnComplete(ZoomCut);
						});

						helper.Play();
					}
				}

				Skip();
			}
			else
			{
				if (isLegacy)
				{
					// Completes at once when there are no animations or all of them already
					// finished, such as when a finished page is played again.
					if (animations.Count == 0 || completedAnimCount == animations.Count)
					{
						OnPagePlayComplete();
					}
					else
					{
						animations[completedAnimCount].Play(OnPerAnimComplete);
					}
				}
				else
				{
					if (helper != null)
					{
						if (helper.IsComplete())
						{
							OnPagePlayComplete();
						}
						else
						{
							helper.SetOnComplete(OnPagePlayComplete);
							helper.Play();
						}
					}
					else
					{
						OnPagePlayComplete();
					}
				}
			}
		}

		public void Pause()
		{
			if (isLegacy)
			{
				foreach (var anim in animations)
				{
					// Only animations whose IsPlaying is set are paused; Resume applies the same
					// check.
					if (anim.IsPlaying)
					{
						anim.Pause();
					}
				}
			}
			else
			{
				if (helper != null) helper.Pause();
			}
		}

		public void Resume()
		{
			if (isLegacy)
			{
				foreach (var anim in animations)
				{
					if (anim.IsPlaying)
					{
						anim.Resume();
					}
				}
			}
			else
			{
				if (helper != null) helper.Resume();
			}
		}

		public void OnNext()
		{
			if ( zoomMode )
			{
				// ZoomCut indexes cuts directly, so OnNext must not be called after the last cut
				// has completed the page.
				++currentCutIndex;
				ZoomCut();
			}
			else
			{
				Skip();
			}
		}

		private void ZoomCut()
		{
			foreach ( var cut in cuts ) cut.FadeOut();
			
			var cutImage = cuts[currentCutIndex];
			cutImage.FadeIn();

			var comicsCutCamera = GameObjectEx.Find<Camera>("Root/ComicsCamera");
			var comicsPresentationData = PresentationDataRepository.Data.ComicsPresentationData;
			// Chooses the orthographic size that fits the whole cut: half its height, or half its
			// width divided by the camera aspect, whichever is larger. For example, a 1600x600 cut
			// at aspect 16/9 gives max(450, 300) = 450.
			float size = Mathf.Max(cutImage.Width / comicsCutCamera.aspect / 2f, cutImage.Height / 2f);
			
			var seq = DOTween.Sequence();
			seq.Append(comicsCutCamera.DOOrthoSize(size, comicsPresentationData.ZoomDuration).SetEase(comicsPresentationData.ScaleZoomEase));
			seq.Join(comicsCutCamera.transform.DOMove(cutImage.Position, comicsPresentationData.ZoomDuration).SetEase(comicsPresentationData.MoveEase));
			seq.OnComplete(
				()=>
				{
					// The last cut completes the page. Earlier cuts report through onCutShowed so
					// the caller can call OnNext.
					if (currentCutIndex == cuts.Count - 1)
					{
						OnPagePlayComplete();
					}
					else
					{
						if (onCutShowed != null) onCutShowed();
					}
				});
		}

		public void Skip()
		{
			if (isLegacy)
			{
				foreach (var anim in animations)
				{
					anim.Skip();
				}

			}
			else
			{
				if (helper != null) helper.Skip(true);
			}
		}
	}
}
