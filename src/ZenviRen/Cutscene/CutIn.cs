/*
 * Shows a cut-in image that slides down from above the screen to the centre, and later slides out
 * below before destroying itself. Initialize loads the sprite and places the object just off the
 * top edge. Each play method locks the cutscene controller under its own key for the length of the
 * slide and frees it when the tween completes.
 */
using UnityEngine;
using UnityEngine.UI;

using Melvezo;
using DG.Tweening;
using IxmeZa;

using ZenviRen.AssetBundle;
using ZenviRen.Sound;

namespace ZenviRen.Cutscene
{
	public partial class CutIn : MonoBehaviour
	{
		public void Initialize(string imagePath, float scale)
		{
			// When this feature is disabled, the asset bundle manager may rewrite the image path
			// before loading.
			if (FeatureMatrix.Get("EnergyImageByAvatar") == FeatureOption.Disable)
			{
				AssetBundleManager.FindCosmicCubeEnergyImagePath(ref imagePath);
			}

			image.sprite = BundleResources.Load<Sprite>(imagePath);
			if (image.sprite == null)
			{
				Debug.LogWarningFormat("Can't read {0} image file.", imagePath);
				// A missing sprite hides the image, which makes both play methods skip their
				// tweens; PlayDisappearance then destroys the object straight away.
				image.gameObject.SetActive(false);
			}

			image.SetNativeSize();
			image.transform.localScale = new Vector3(scale, scale, scale);
			// Puts the centre half an image height above the top edge. For example, a 1080-high
			// screen and a 200-high image give 540 + 100 = 640.
			transform.localPosition = new Vector3(0f, Screen.height / 2f + image.rectTransform.rect.height / 2f);
		}

		public void PlayAppearance()
		{
			if (image.gameObject.activeSelf == false)
			{
				return;
			}

			float duration = 0.5f;
			CutsceneController.Lock("CutIn.PlayAppearance");
			var group = gameObject.GetOrAddComponent<CanvasGroup>();
			group.alpha = 0f;
			group.DOFade(1f, duration / 2f);
			var seq = transform.DOLocalMoveY(0f, duration).OnComplete(() =>
			{
				CutsceneController.Free("CutIn.PlayAppearance");
			});
			CutsceneController.EasyAddToTweenKeeper(seq);
			SoundModule.PlaySoundGroup("UI_CutIn_popup");
		}

		public void PlayDisappearance()
		{
			if (image.gameObject.activeSelf == false)
			{
				gameObject.DestroySelf();
				return;
			}

			float duration = 0.5f;
			CutsceneController.Lock("CutIn.PlayDisappearance");
			var seq = transform.DOLocalMoveY(-(Screen.height / 2f + image.rectTransform.rect.height / 2f), duration).OnComplete(() =>
			{
				CutsceneController.Free("CutIn.PlayDisappearance");
				GameObject.Destroy(gameObject);
			});
			CutsceneController.EasyAddToTweenKeeper(seq);

			var group = gameObject.GetOrAddComponent<CanvasGroup>();
			group.alpha = 1f;
			// The fade-out starts halfway through the slide, so the image stays opaque for the
			// first half.
			group.DOFade(0f, duration / 2f).SetDelay(duration / 2f);
		}
	}
}
