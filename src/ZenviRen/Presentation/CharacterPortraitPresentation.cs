/*
 * Runs a portrait presentation on one layer GameObject. It gathers the layer's direct children,
 * the Image components on those children for fade-in effects, and the illust and background
 * swappable portraits. Each portrait list goes to its own PortraitPresentationScheduler. The
 * constructor only collects objects and hides the children. The schedulers are built in
 * InitializeLogics, so it, or Reset, must run before Start, Poll or any scheduler query. Start
 * shows the children, fades the effect images in and starts both schedulers, Poll advances them
 * each time it is called, and End stops the tweens and schedulers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.AssetBundle;
using ZenviRen.AssetBundle.DownloadPresentation;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation {
	public partial class CharacterPortraitPresentation {
		readonly DownloadPresentationLayerParameter illustParameter;
		readonly DownloadPresentationLayerParameter backgroundParameter;
		readonly float effectImageFadeInDuration;

		PortraitPresentationScheduler illustPortraitPresentationScheduler;
		PortraitPresentationScheduler backgroundPortraitPresentationScheduler;

		Image[] effectImages;

		ValidAssetBundleRepository validCardAssetBundleRepository;

		public CharacterPortraitPresentation(GameObject presentationLayerGameObject,
			DownloadPresentationLayerParameter illustParameter, DownloadPresentationLayerParameter backgroundParameter,
			float effectImageFadeInDuration, ValidAssetBundleRepository validCardAssetBundleRepository)
		{
			// Assigned before Initialize because every collection step reads this object.
			presentationGameObject = presentationLayerGameObject;
			this.illustParameter = illustParameter;
			this.backgroundParameter = backgroundParameter;
			this.effectImageFadeInDuration = effectImageFadeInDuration;
			this.validCardAssetBundleRepository = validCardAssetBundleRepository;
			Initialize();
		}

		/// <summary>
		/// Builds new schedulers, so any progress of the running presentation is dropped, and the
		/// children end up hidden again.
		/// </summary>
		public void Reset() {
			InitializeLogics();
			HideChildren();
		}

		/// <summary>
		/// The schedulers keep the repository they were built with, so a replacement reaches them
		/// only at the next InitializeLogics or Reset.
		/// </summary>
		public void SetValidCardAssetBundleRepository(ValidAssetBundleRepository cardAssetBundleRepository) {
			validCardAssetBundleRepository = cardAssetBundleRepository;
		}

		public void Poll() {
			illustPortraitPresentationScheduler.Poll();
			backgroundPortraitPresentationScheduler.Poll();
		}

		public void Start() {
			ShowChildren();
			FadeInEffectImages();
			illustPortraitPresentationScheduler.Start();
			backgroundPortraitPresentationScheduler.Start();
		}

		/// <summary>
		/// Each scheduler gets its own waiting time, so the illust and background layers can begin
		/// at different moments.
		/// </summary>
		public void Start(float illustStartWaitingDuration, float backgroundStartWaitingDuration) {
			ShowChildren();
			FadeInEffectImages();
			illustPortraitPresentationScheduler.Start(illustStartWaitingDuration);
			backgroundPortraitPresentationScheduler.Start(backgroundStartWaitingDuration);
		}

		public void End() {
			// DOKill(true) completes the running fades instead of freezing them, so the effect
			// images finish fully opaque.
			KillEffectTweens();
			illustPortraitPresentationScheduler.EndScheduler();
			backgroundPortraitPresentationScheduler.EndScheduler();
		}

		public void Pause() {
			illustPortraitPresentationScheduler.Pause();
			backgroundPortraitPresentationScheduler.Pause();
		}

		public void Resume() {
			illustPortraitPresentationScheduler.Resume();
			backgroundPortraitPresentationScheduler.Resume();
		}

		public bool IsIllustPortraitsShownNothingYet() {
			return illustPortraitPresentationScheduler.IsNothingShownYet();
		}

		public void SkipIllustPortraitDelay() {
			illustPortraitPresentationScheduler.SkipAllDelay();
		}

		public bool IsIllustPortraitPresentationCompleted() {
			return illustPortraitPresentationScheduler.IsPresentationCompleted();
		}

		public void ActivateSyncedCrossFade() {
			illustPortraitPresentationScheduler.UseSyncedCrossFade = true;
		}

		/// <summary>
		/// Each illust portrait's whitelist must share at least two names with the repository's
		/// current valid names. For example, whitelist {a, b, c} against valid {b, c} gives 2 and
		/// passes, while valid {c} gives 1 and fails. With no portraits, All returns true.
		/// </summary>
		public bool HasEnoughNumberOfIllustPortraitImages() {
			List<string> currentValidAssetBundleNames = validCardAssetBundleRepository.ValidAssetBundleNames();
			return swappableIllustPortraits.All(portrait => {
				int matchingCount = portrait.WhiteList.SelectedCardAssetBundleNames
					.Intersect(currentValidAssetBundleNames).Count();
				return matchingCount >= 2;
			});
		}

		/// <summary>
		/// Same check as for illusts, but one matching valid name per background portrait is
		/// enough.
		/// </summary>
		public bool HasEnoughNumberOfBackgroundPortraitImages() {
			List<string> currentValidAssetBundleNames = validCardAssetBundleRepository.ValidAssetBundleNames();
			return swappableBackgroundPortrait.All(portrait => {
				int matchingCount = portrait.WhiteList.SelectedCardAssetBundleNames
					.Intersect(currentValidAssetBundleNames).Count();
				return matchingCount >= 1;
			});
		}

		void Initialize() {
			InitializeGameObjects();
			HideChildren();
		}

		void InitializeGameObjects() {
			CollectChildren();
			CollectEffectImages();
			CollectSwappableIllustPortraits();
			CollectSwappableBackgroundPortraits();
		}

		public void InitializeLogics() {
			// Refreshed first so that both new schedulers start from the current set of valid
			// bundles.
			validCardAssetBundleRepository.Update();
			illustPortraitPresentationScheduler = new PortraitPresentationScheduler(swappableIllustPortraits,
				illustParameter, validCardAssetBundleRepository, PortraitBundleType.Character, 0.1f);
			backgroundPortraitPresentationScheduler = new PortraitPresentationScheduler(swappableBackgroundPortrait,
				backgroundParameter, validCardAssetBundleRepository, PortraitBundleType.BG, 1.0f);
		}

		void CollectChildren() {
			// GetComponentsInChildren returns the root and all descendants. The parent test keeps
			// only direct children, whose GameObjects are then used for showing, hiding and the
			// effect images.
			Transform[] children = (from tr in presentationGameObject.GetComponentsInChildren<Transform>()
				where tr.parent == presentationGameObject.transform
				select tr).Except(new[] {presentationGameObject.transform}).ToArray();
			this.children = (from child in children select child.gameObject).ToArray();
		}

		void CollectSwappableIllustPortraits() {
			IEnumerable<SwappableIllustPortrait> orderedPortrait =
				presentationGameObject.GetComponentsInChildren<SwappableIllustPortrait>().Reverse();
			swappableIllustPortraits = new List<SwappablePortrait>();
			foreach (SwappableIllustPortrait portrait in orderedPortrait) {
				swappableIllustPortraits.Add(portrait);
			}
		}

		void CollectEffectImages() {
			// Reads the children array, so it must run after CollectChildren. Images deeper than
			// the direct children are not included.
			effectImages = (from child in children where child.GetComponent<Image>() != null select child.GetComponent<Image>()).ToArray();
		}

		void CollectSwappableBackgroundPortraits() {
			IEnumerable<SwappableBackgroundPortrait> orderedPortrait = presentationGameObject.GetComponentsInChildren<SwappableBackgroundPortrait>().Reverse();
			swappableBackgroundPortrait = new List<SwappablePortrait>();
			foreach (SwappableBackgroundPortrait portrait in orderedPortrait) {
				swappableBackgroundPortrait.Add(portrait);
			}
		}

		public void HideChildren() {
			foreach (GameObject child in children) {
				child.gameObject.SetActive(false);
			}
		}

		public void ShowChildren() {
			Debug.Log("CharacterPresentationLayer children count :" + children.Length);
			foreach (GameObject child in children) {
				child.SetActive(true);
			}
		}

		public void KillEffectTweens() {
			foreach (Image image in effectImages) {
				image.DOKill(true);
			}
		}

		public void FadeInEffectImages() {
			foreach (Image image in effectImages) {
				// Alpha is set to zero first so each fade starts from fully transparent, even if
				// an earlier fade left the image opaque.
				image.color = image.color.OverrideAlpha(0);
				image.DOFade(1, effectImageFadeInDuration);
			}
		}
	}
}
