/*
 * Shows a popup that describes a reward. Initialize fills the icon, name and description from the
 * reward name, clamps the panel inside the canvas, and hooks the background hit box to Hide. Hide
 * plays the hide animation and, once it completes, dispatches a DestroyModalInstanceMessage for
 * this object.
 */
using DG.Tweening;
using UnityEngine;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.UI
{
	public class RewardInfoPopup : BasePopup
	{
		[Melvezo.SceneObject("./")]
		private PopupUIAnimation popupUIAnimation;

		[Melvezo.SceneObject("./BackgroundHitBox")]
		private BackgroundTrigger bg;

		[Melvezo.SceneObject("./InfoGroup/RewardIcon")]
		private RewardIcon rewardIcon;

		[Melvezo.SceneObject("./InfoGroup/RewardName")]
		private StateSelector_V3 nameStateSelector;

		[Melvezo.SceneObject("./InfoGroup/RewardDiscription")]
		private StateSelector_V3 descStateSelector;

		[SerializeField] GameObject popup;
		[SerializeField] int margin = 30;
		[SerializeField] int offsetY = 100;

		public void Initialize(string rewardName, Vector3 position)
		{
			rewardIcon.SetData(rewardName);
			nameStateSelector.Set(rewardName);
			descStateSelector.Set(rewardName);

			//ScreenPos로 계산하지 않고 RectTransform의 계산 방식으로만 가능하도록 클램핑.
			this.popup.GetComponent<RectTransform>().localPosition = this.GetAdjustedScreenPosition(position);

			this.bg.AddListener(() => this.Hide());
		}

		public void Show()
		{
			this.popupUIAnimation.Show();
		}

		public void Hide()
		{
			var tmpSeq = DOTween.Sequence();
			tmpSeq.Append(this.popupUIAnimation.Hide());
			tmpSeq.OnComplete(() =>
			{
				var destroyInstanceMessage = new DestroyModalInstanceMessage();
				destroyInstanceMessage.Target = this.gameObject;
				destroyInstanceMessage.Dispatch(null);
			});
			tmpSeq.Play();
		}

		Vector3 GetAdjustedScreenPosition(Vector3 position)
		{
			var popupRect = this.popup.GetComponent<RectTransform>();
			// Size times pivot, the distance from the pivot to the panel's lower-left edge, used
			// as the clamp inset on each side.
			var popupSize = Vector3.Scale(popupRect.rect.size, popupRect.pivot);

			var canvasRect = this.transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect;
			// Converts screen pixels to canvas units by width alone. For example, a canvas 1080
			// wide on a 2160-pixel screen gives 0.5, so x 2000 becomes 1000. With a 400-wide panel
			// at pivot 0.5 and margin 30, the clamp range is 230 to 850, giving 850 - 540 = 310
			// from the canvas centre.
			var scaleFactor = canvasRect.width / Screen.width;
			position *= scaleFactor;

			var x = Mathf.Clamp(position.x, this.margin + popupSize.x, canvasRect.width - this.margin - popupSize.x) - canvasRect.width * 0.5f;
			// offsetY is added after scaling, so it is in canvas units, and the clamp still keeps
			// the raised panel inside the margins.
			var y = Mathf.Clamp(position.y + this.offsetY, this.margin + popupSize.y, canvasRect.height - this.margin - popupSize.y) - canvasRect.height * 0.5f;

			return new Vector3(x, y);
		}
	}
}
