/*
 * Animates two card views under one object. The selected card pops in at a given world position by
 * scaling and fading up, and later tweens back to that position while shrinking and fading out.
 * The hovered card slides from the object's local origin out to a side offset, and back again.
 * Each animation is a DOTween sequence registered in ActiveTweenPool under the hash code of the
 * view it drives, and the pool entry for that view is killed before a new sequence is built. A
 * hovered card only appears while selected data is set, so ShowSelectedObject must come first.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using SELRINOR.Network;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace ZenviRen.UI.DeckEditor
{
	public class DragObject : MVUIPartBehaviour
	{
		[SceneObject("./")]
		private CanvasGroup canvasGroup;
		[SceneObject("./CurrentCardInDeck")]
		private CardView hoveredCard;
		[SceneObject("./SelectedCardView")]
		private CardView selectedCard;

		[SerializeField]
		[FoldoutGroup("카드 등장(공통)")]
		[LabelText("Duration")]
		private float enter_duration = 0.2f;

		[SerializeField]
		[FoldoutGroup("카드 등장(Alpha)")]
		[LabelText("Start Value")]
		private float enter_alpha;

		[SerializeField]
		[FoldoutGroup("카드 등장(Alpha)")]
		[LabelText("Ease")]
		private Ease enter_alpha_ease = Ease.OutBack;

		[SerializeField]
		[FoldoutGroup("카드 등장(Scale)")]
		[LabelText("Start Value")]
		private float enter_scale = 0.8f;

		[SerializeField]
		[FoldoutGroup("카드 등장(Scale)")]
		[LabelText("Ease")]
		private Ease enter_scale_ease = Ease.OutBack;


		[SerializeField]
		[FoldoutGroup("카드 퇴장(Move)")]
		[LabelText("Duration Min")]
		private float move_duration_range_min = 0.05f;
		[SerializeField]
		[FoldoutGroup("카드 퇴장(Move)")]
		[LabelText("Duration Max")]
		private float move_duration_range_max = 0.2f;

		[SerializeField]
		[FoldoutGroup("카드 퇴장(Scale)")]
		[LabelText("End Value")]
		private float exit_scale = 0.8f;
		[SerializeField]
		[FoldoutGroup("카드 퇴장(Scale)")]
		[LabelText("Duration")]
		private float exit_scale_duration = 0.05f;
		[SerializeField]
		[FoldoutGroup("카드 퇴장(Scale)")]
		[LabelText("Ease")]
		private Ease exit_scale_ease = Ease.OutCirc;

		[SerializeField]
		[FoldoutGroup("카드 퇴장(Alpha)")]
		[LabelText("End Value")]
		private float exit_alpha;
		[SerializeField]
		[FoldoutGroup("카드 퇴장(Alpha)")]
		[LabelText("Duration")]
		private float exit_alpha_duration = 0.05f;
		[SerializeField]
		[FoldoutGroup("카드 퇴장(Alpha)")]
		[LabelText("Ease")]
		private Ease exit_alpha_ease = Ease.OutCirc;

		[SerializeField]
		[FoldoutGroup("후버 카드")]
		[LabelText("Duration")]
		private float hoveredCard_duration = 0.05f;
		[SerializeField]
		[FoldoutGroup("후버 카드")]
		[LabelText("Ease")]
		private Ease hoveredCard_Ease = Ease.OutCirc;

		/// <summary>
		/// World position the selected card entered from; HideSelectedObject tweens back to it.
		/// </summary>
		private Vector3 startPos;
		/// <summary>
		/// Hovered card's local position as laid out in the scene; it is the target it slides out
		/// to.
		/// </summary>
		private Vector3 sideObjPos;

		private CardData selectedCardData;
		private CardData hoveredCardData;

		public bool IsShow
		{
			get => selectedCard.IsActive();
			// Turning on only activates the selected view, with no animation; turning off clears
			// both data fields and hides both views at once, with no exit tweens.
			set
			{
				if (value)
				{
					selectedCard.SetActive(true);
				}
				else
				{
					selectedCardData = null;
					hoveredCardData = null;
					ActiveTweenPool.Instance.Kill(hoveredCard.GetHashCode());

					selectedCard.SetActive(false);
					hoveredCard.SetActive(false);
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// Read before HideHoveredCard, whose tween would move an active card to local zero.
			sideObjPos = hoveredCard.transform.localPosition;

			HideHoveredCard();
		}

		public void ShowSelectedObject(CardData cardData, int level, Vector3 start)
		{
			startPos = start;
			selectedCardData = cardData;

			ActiveTweenPool.Instance.Kill(selectedCard.GetHashCode());
			Sequence seq = DOTween.Sequence();
			// Position, scale and alpha are applied when the sequence starts rather than at call
			// time, so the joined tweens run from enter_scale and enter_alpha up to 1 together
			// over enter_duration.
			seq.OnStart(()=>
			{
				selectedCard.SetActive(true);
				selectedCard.Set(cardData, level);
				transform.position = startPos;
				transform.localScale = Vector3.one * enter_scale;
				canvasGroup.alpha = enter_alpha;
			});
			seq.Join
			(
				transform.DOScale(Vector3.one, enter_duration).SetEase(enter_scale_ease)
			);
			seq.Join
			(
				DOTween.To
				(
					() => canvasGroup.alpha,
					a => canvasGroup.alpha = a,
					1, enter_duration
				).SetEase(enter_alpha_ease)
			);
			seq.Play();
			ActiveTweenPool.Instance.Add(selectedCard.GetHashCode(), seq);
		}
		/// <summary>
		/// Returns the exit duration so callers can wait for the fly-back.
		/// </summary>
		public float HideSelectedObject()
		{
			selectedCardData = null;
			hoveredCardData = null;
			ActiveTweenPool.Instance.Kill(hoveredCard.GetHashCode());
			HideHoveredCard();

			// Distance divided by 10 is the blend factor. With the default 0.05 to 0.2 range, a
			// distance of 5 gives t = 0.5 and 0.2*0.5 + 0.05*0.5 = 0.125 s. A distance of 20 gives
			// 0.35, which the clamps cut to 0.2.
			float t = Mathf.Abs(Vector3.Distance(transform.position, startPos)) / 10;

			float duration = move_duration_range_max * t + move_duration_range_min * (1 - t);
			duration = Mathf.Max(move_duration_range_min, duration);
			duration = Mathf.Min(duration, move_duration_range_max);

			ActiveTweenPool.Instance.Kill(selectedCard.GetHashCode());
			Sequence seq = DOTween.Sequence();
			seq.Join
			(
				transform.DOMove(startPos, duration,false).SetEase(exit_scale_ease)
			);
			// Alpha and scale are inserted so that they end with the move; at the 0.05 s minimum
			// they start at 0 and span the whole move.
			seq.Insert(duration - exit_alpha_duration, DOTween.To(
			() => canvasGroup.alpha,
			a => canvasGroup.alpha = a,
			exit_alpha, exit_alpha_duration).SetEase(exit_alpha_ease));
			seq.Insert(duration - exit_scale_duration, transform.DOScale(exit_scale, exit_scale_duration).SetEase(exit_scale_ease));
			// Transform and alpha stay at their exit values until the next ShowSelectedObject
			// resets them in OnStart.
			seq.OnComplete(() =>
			{
				selectedCard.SetActive(false);			
			});

			seq.Play();
			ActiveTweenPool.Instance.Add(selectedCard.GetHashCode(), seq);

			return duration;
		}

		public void ShowHoveredCard(CardData cardData, int level)
		{
			// Does nothing while no card is selected, or when the same card data is requested
			// again.
			if (hoveredCardData == cardData || selectedCardData == null)
				return;

			// A visible card first slides back, and the new one plays from that hide's completion
			// callback.
			if (hoveredCardData != null && hoveredCard.IsActive())
				HideHoveredCard(() =>
				{
					PlayHoveredCard(cardData, level);
				});
			else
				PlayHoveredCard(cardData, level);

			// Recorded at once, after HideHoveredCard has cleared it, so repeat calls made during
			// the retract hit the early return.
			hoveredCardData = cardData;
		}
		public void HideHoveredCard(Action onComplete = null)
		{
			// An inactive card returns here without invoking onComplete, which is why
			// ShowHoveredCard checks IsActive before passing a callback.
			if (hoveredCard.IsActive() == false)
				return;

			hoveredCardData = null;

			ActiveTweenPool.Instance.Kill(hoveredCard.GetHashCode());
			Sequence seq = DOTween.Sequence();
			seq.Join
			(
				hoveredCard.transform.DOLocalMove(Vector3.zero, hoveredCard_duration).SetEase(hoveredCard_Ease)
			);
			seq.OnComplete(()=>
			{
				// The callback runs before SetActive(false); a sequence started from it
				// reactivates the view in its own OnStart.
				if (onComplete != null)
					onComplete();

				hoveredCard.SetActive(false);
			});
			seq.Play();
			ActiveTweenPool.Instance.Add(hoveredCard.GetHashCode(), seq);
		}
		private void PlayHoveredCard(CardData cardData, int level)
		{
			ActiveTweenPool.Instance.Kill(hoveredCard.GetHashCode());
			Sequence seq = DOTween.Sequence();
			// Snaps to local zero on start, so every entry slides from the origin out to
			// sideObjPos.
			seq.OnStart(() =>
			{
				hoveredCard.SetActive(true);
				hoveredCard.Set(cardData, level);
				hoveredCard.transform.localPosition = Vector3.zero;
			});
			seq.Join
			(
				hoveredCard.transform.DOLocalMove(sideObjPos, hoveredCard_duration).SetEase(hoveredCard_Ease)
			);
			seq.Play();
			ActiveTweenPool.Instance.Add(hoveredCard.GetHashCode(), seq);

		}
	}
}
