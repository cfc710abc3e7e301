/*
 * Animates travel along a worldmap path given as a string of region nodes. A coroutine run by
 * Chore either crossfades between region prefabs or pans within one region by tweening the prefab.
 * Crossfades use two RawImage render targets that capture the camera's view of each region. The
 * coroutine waits on ContinueMessage, which tween and crossfade completion callbacks dispatch. The
 * completion action runs once, either at the end or on Skip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using ZenviRen.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Worldmap {
	public partial class WorldmapTransition : MonoBehaviour {
		private class ContinueMessage : MessageBase {}

		/// <summary>
		/// Render targets take the size of the parent Canvas rect, so a Canvas must exist among the
		/// parents. They stay inactive except during CrossFade. If there is no main camera, the
		/// first listed camera is used.
		/// </summary>
		private void Awake() {
			RectTransform rt = gameObject.GetOrAddComponent<RectTransform>();
			rt.Stretch();

			var canvas = gameObject.GetComponentInParent<Canvas>();
			var canvasRt = canvas.GetComponent<RectTransform>();
			prevRT = CreateRenderTarget("PrevRT", canvasRt.rect.size);
			prevRT.SetActive(false);
			nextRT = CreateRenderTarget("NextRT", canvasRt.rect.size);
			nextRT.SetActive(false);

			gameCamera = Camera.main;
			if(gameCamera == null) {
				gameCamera = Camera.allCameras[0];
			}
		}

		/// <summary>
		/// Cancelling the chore stops the coroutine before the objects it touches are gone. Both
		/// render textures are then released.
		/// </summary>
		private void OnDestroy() {
			if(chore != null) { chore.Cancel(); }

			RenderTexture prevTexture = prevRT.texture as RenderTexture;
			if(prevTexture != null) { prevTexture.Release(); }

			RenderTexture nextTexture = nextRT.texture as RenderTexture;
			if(nextTexture != null) { nextTexture.Release(); }
		}

		/// <summary>
		/// The target is stretched over this transform, and its texture uses the canvas size
		/// truncated to integers with a 24-bit depth buffer.
		/// </summary>
		private RawImage CreateRenderTarget(string name_, Vector2 size) {
			var go = new GameObject(name_);
			var rt = go.AddComponent<RectTransform>();
			rt.SetParent(transform);
			rt.Stretch();

			var image = go.AddComponent<RawImage>();
			image.texture = new RenderTexture((int)size.x, (int)size.y, 24);
			return image;
		}

		/// <summary>
		/// For an empty path the callback runs at once and nothing is stored or started.
		/// </summary>
		public void Play(string pathString, Action onCompleteAction_ = null) {
			List<CampaignStageGroupData.Node> path = ParsePathString(pathString);
			if(path == null || path.Count == 0) {
				if(onCompleteAction_ != null) { onCompleteAction_(); }
				return;
			}

			onCompleteAction = onCompleteAction_;
			chore = Chore.Execute(PlayInternal(path));
		}

		private List<CampaignStageGroupData.Node> ParsePathString(string pathString) {
			var path = new List<CampaignStageGroupData.Node>();
			// Splits on both comma and space characters and drops empty entries, so "A, B" yields
			// two nodes.
			foreach(string region in pathString.Split(", ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries)) {
				path.Add(new CampaignStageGroupData.Node(region));
			}
			return path;
		}

		/// <summary>
		/// The action is cleared after it runs, so PlayInternal's end or a later Skip cannot call
		/// it again.
		/// </summary>
		public void Skip() {
			if(chore != null) { chore.Cancel(); }
			if(onCompleteAction != null) {
				onCompleteAction();
				onCompleteAction = null;
			}
		}

		/// <summary>
		/// The first region fades in from transparent. For each later node, a region change
		/// crossfades to a new prefab and destroys the old one. A node in the same region instead
		/// pans the current prefab to the new location. Finally the last region fades out and the
		/// callback runs.
		/// </summary>
		private IEnumerator PlayInternal(List<CampaignStageGroupData.Node> path) {
			// 뛸 준비...
			yield return WaitFor.GameSeconds(TRANSITION_DELAY);

			GameObject prevGo = CreateRegion(path[0].RegionName, path[0].LocationName);
			yield return TransitIn(prevGo);

			for(int i = 1; i < path.Count; ++i) {
				CampaignStageGroupData.Node prevNode = path[i-1];
				CampaignStageGroupData.Node nextNode = path[i];

				if(prevNode.RegionName != nextNode.RegionName) {
					yield return WaitFor.GameSeconds(TRANSITION_DELAY);

					GameObject nextGo = CreateRegion(nextNode.RegionName, nextNode.LocationName);
					yield return Transit(prevGo, nextGo);

					Destroy(prevGo);
					prevGo = nextGo;

					continue;
				}

				// 월드맵 위치 찾기
				Transform targetLoc = prevGo.transform.FindChildByName(nextNode.LocationName);
				// Moving the prefab to the negative of the location's local position puts that
				// location at this transform's origin. For example, a location at (100, 50) moves
				// the prefab to (-100, -50).
				Tweener tw = prevGo.transform.DOLocalMove(-targetLoc.localPosition, CAMERA_MOVE_DURATION);
				tw.SetEase(Ease.InOutExpo);
				tw.OnComplete(() => {
					GameSystem.Dispatch(continueMessage);
				});
				yield return WaitFor.Message<ContinueMessage>();
			}

			// 다 왔다...
			yield return WaitFor.GameSeconds(TRANSITION_DELAY);

			// 뛸 준비...
			yield return TransitOut(prevGo);

			// 다 왔다...
			yield return WaitFor.GameSeconds(TRANSITION_DELAY);

			if(onCompleteAction != null) {
				onCompleteAction();
				onCompleteAction = null;
			}
		}

		/// <summary>
		/// A named location is centred the same way as in the pan; an empty location leaves the
		/// prefab at the origin.
		/// </summary>
		private GameObject CreateRegion(string regionName, string locationName) {
			string path = "Prefabs/DetailWorldmap/" + regionName;
			GameObject prefab = BundleResources.Load<GameObject>(path);
			var go = Instantiate(prefab, transform);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			if(locationName.IsNullOrEmpty()) {
				go.transform.localPosition = Vector3.zero;
			} else {
				Transform targetLoc = go.transform.FindChildByName(locationName);
				go.transform.localPosition = -targetLoc.transform.localPosition;
			}
			return go;
		}

		/// <summary>
		/// Each region is captured alone by toggling which one is active. The new region is left
		/// active after the fade.
		/// </summary>
		private IEnumerator Transit(GameObject prev, GameObject next) {
			prev.SetActive(true);
			next.SetActive(false);
			CameraTool.CaptureSceneScreen(prevRT, gameCamera);
			prev.SetActive(false);
			next.SetActive(true);
			CameraTool.CaptureSceneScreen(nextRT, gameCamera);

			yield return CrossFade();
		}

		/// <summary>
		/// Clearing prevRT makes the fade start from nothing. The live region is hidden during the
		/// fade and shown once the image has fully appeared.
		/// </summary>
		private IEnumerator TransitIn(GameObject next) {
			next.SetActive(true);
			CameraTool.CaptureSceneScreen(nextRT, gameCamera);
			next.SetActive(false);
			CameraTool.ClearRenderTexture(prevRT, Color.clear);

			yield return CrossFade();
			next.SetActive(true);
		}
		/// <summary>
		/// The region stays inactive after capture, and nextRT is cleared so the fade ends on
		/// transparency.
		/// </summary>
		private IEnumerator TransitOut(GameObject prev) {
			prev.SetActive(true);
			CameraTool.CaptureSceneScreen(prevRT, gameCamera);
			prev.SetActive(false);
			CameraTool.ClearRenderTexture(nextRT, Color.clear);

			yield return CrossFade();
		}

		private IEnumerator CrossFade() {
			var crossFadeData = Singleton<Transition>.Single.GetData(Transition.EffectType.SimpleCrossFade);
			prevRT.color = crossFadeData.PrevImageInitColor;
			prevRT.material = crossFadeData.PrevImageMaterial;
			nextRT.color = crossFadeData.NextImageInitColor;
			nextRT.material = crossFadeData.NextImageMaterial;

			prevRT.SetActive(true);
			// Sibling order puts nextRT above prevRT, and both above the region prefabs.
			prevRT.transform.SetAsLastSibling();
			nextRT.SetActive(true);
			nextRT.transform.SetAsLastSibling();
			crossFadeData.BeginTransit(prevRT, nextRT, null, () => GameSystem.Dispatch(continueMessage), 0f);
			yield return WaitFor.Message<ContinueMessage>();

			prevRT.SetActive(false);
			nextRT.SetActive(false);
		}
	}
}
