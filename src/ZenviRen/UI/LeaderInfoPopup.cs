/*
 * Shows a popup with a leader card's translated name, description and card art, placed near a
 * given screen position. Initialize fills the text and card and positions the panel. Clicking the
 * background hides the popup, and once its hide animation finishes a message asks the modal system
 * to destroy the popup's object.
 */
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using EvtaRel.Data;
using ZenviRen.Data;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
	public class LeaderInfoPopup : BasePopup
	{
		[SerializeField]
		int margin = 30;

		[SerializeField]
		int offsetY = 100;

		[SerializeField]
		GameObject popup;

		[SceneObject("./")]
		PopupUIAnimation popupUIAnimation;

		[SceneObject("./BackgroundHitBox")]
		BackgroundTrigger bg;

		[SceneObject("./InfoGroup/LeaderName")]
		Text leaderNameText;

		[SceneObject("./InfoGroup/LeaderDiscription")]
		Text leaderDescriptionText;

		[SceneObject("./Mask/CARD_Leader")]
		CardViewLayout cardView;

		public void Initialize(LeaderData leaderData, Vector3 position)
		{
			CardData cardData = CardDataRepository.GetCardData(leaderData.Name);
			string nameKey = cardData.currentAliasKey;
			string description = leaderData.DescKey;
			// The trigger values fill the placeholders in the translated description.
			string[] values = LeaderDataRepository.GetLeaderTriggerValue(leaderData.Name).ToArray();

			leaderNameText.SetTextTranslator(nameKey);
			leaderDescriptionText.SetTextTranslator(description, values);
			cardView.Set(cardData);
			popup.GetComponent<RectTransform>().localPosition = GetAdjustedScreenPosition(position);

			bg.AddListener(Hide);
		}

		public void Show()
		{
			popupUIAnimation.Show();
		}

		public void Hide()
		{
			Sequence sequence = DOTween.Sequence();
			sequence.Append(popupUIAnimation.Hide());
			// Destruction waits for the hide animation to complete, so the popup is not removed
			// mid-animation.
			sequence.OnComplete(() =>
			{
				var destroyModalInstanceMessage = new ModalModule.DestroyModalInstanceMessage();
				destroyModalInstanceMessage.Target = gameObject;
				destroyModalInstanceMessage.Dispatch();
			});
			sequence.Play();
		}

		Vector3 GetAdjustedScreenPosition(Vector3 position)
		{
			// popup에 있는 명령어 아이콘 크기만큼 더 잘리게 되기 때문에 대략 popup 크기의 절반만큼 여유공간을 둠
			var panelSize = Vector3.Scale(popup.GetComponent<RectTransform>().rect.size, popup.GetComponent<RectTransform>().pivot);
			var rectScreenSize = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect;

			// 비율 계산
			var ratio = rectScreenSize.width / Screen.width;
			var screenSize = position * ratio;

			// x, y 좌표 조정
			var posX = Mathf.Clamp(screenSize.x, margin + panelSize.x, rectScreenSize.width - margin - panelSize.x) - rectScreenSize.width * 0.5f;
			// offsetY lifts the panel above the touch point before the vertical clamp keeps it
			// inside the canvas.
			var posY = Mathf.Clamp(screenSize.y + offsetY, margin + panelSize.y, rectScreenSize.height - margin - panelSize.y) - rectScreenSize.height * 0.5f;

			// 새로운 위치 반환
			return new Vector3(posX, posY);
		}
	}
}
