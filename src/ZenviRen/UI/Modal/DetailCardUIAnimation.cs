/*
 * Flies the detail card from a touch point to its resting place and back. The resting local
 * position, with z set to zero, is captured in Awake or SetCard. Show converts a world point into
 * the card parent's space, tilts the card by its offset from rest, then tweens rotation, position
 * and scale back to rest. Hide runs the reverse towards the last start point. Each call kills the
 * tween stored under this component's hash code in ActiveTweenPool and stores its own, so a Show
 * and a Hide never run at once.
 */
using ZenviRen;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI.Modal
{
	public class DetailCardUIAnimation : UIBehaviour
	{
		private const float						SHOW_DURATION = 0.35f;
		private const float						HIDE_DURATION = 0.2f;

		/// <summary>
		/// The starting scale, and the factors that turn an offset into tilt angles in degrees.
		/// </summary>
		private const float						START_SCALE = 0.3f;
		private const float						RATIO_X		= 0.09f;
		private const float						RATIO_Y		= 0.05f;
		private const float						RATIO_Z		= 0.012f;

		[SerializeField]
		private Transform						card;

		/// <summary>
		/// The card's resting local position; the card must be assigned, in the inspector or by
		/// SetCard, before Show.
		/// </summary>
		private Vector3							defaultPosition;
		/// <summary>
		/// Kept from the last Show, so Hide returns the card to the same point.
		/// </summary>
		private Vector3							startPosition;

		protected override void Awake()
		{
			base.Awake();

			if (card != null)
			{
				UpdateDefaultPosition();
			}
		}

		//startPosition 은 card.parent의 Vector3
		//이 startPosition은 screenspcerenderer card의 Vector3

		public Tween Show(Vector3 position = default(Vector3))
		{
			ActiveTweenPool.Instance.Kill(GetHashCode(), false);

			//카드팝업 touchPosition 상대위치 
			startPosition = card.parent.InverseTransformPoint(position);
			// z is set to zero so the card moves only in the parent's plane.
			startPosition.z = 0;

			//defaultPosition은 ScreenSpaceRenderCamer카드기준 위치
			//x,y 위치 편차가 회전값
			var deltaPosition = startPosition - defaultPosition;
			// A vertical offset tilts about X and a horizontal offset turns about Y. Z adds a
			// product term plus 5 degrees signed by x. Example: offset (100, 200) gives X 18, Y 5
			// and Z 1.2*-2.4+5 = 2.12.
			float deltaPositionX = deltaPosition.y * RATIO_X;
			float deltaPositionY = deltaPosition.x * RATIO_Y;
			float deltaPositionZ = (deltaPosition.x * RATIO_Z * -deltaPosition.y * RATIO_Z) + (5 * (deltaPosition.x > 0? 1:-1));

			float squaredDeltaPosition = Mathf.Sqrt((deltaPosition.x * deltaPosition.x) + (deltaPosition.y * deltaPosition.y));
			float deltaPositionLength = Mathf.Abs(squaredDeltaPosition);
			// Duration is distance over 500, capped at 0.35s. An offset of length 100 takes 0.2s;
			// (100, 200), about 224 long, is capped at 0.35s; a zero offset gives zero.
			float duration = Mathf.Min(deltaPositionLength / 500.0f, SHOW_DURATION);
			var sequence = DOTween.Sequence();

			// The transform is set while the card is active, then the card is hidden; OnStart
			// shows it again, so it stays unseen until the tween starts.
			card.gameObject.SetActive(true);
			card.localRotation = Quaternion.Euler(deltaPositionX, deltaPositionY, deltaPositionZ);
			card.localPosition = startPosition;
			card.localScale = new Vector3(START_SCALE, START_SCALE, 1);

			card.gameObject.SetActive(false);
			sequence.OnStart(() =>
			{
				card.gameObject.SetActive(true);
			});
			sequence.Join(card.DOLocalRotate(Vector3.zero, duration).SetEase(Ease.OutBack));
			sequence.Join(card.DOLocalMove(defaultPosition, duration).SetEase(Ease.OutBack));
			// Scale finishes at 90% of the duration, a little before the move and the rotation.
			sequence.Join(card.DOScale(Vector3.one, duration * 0.9f).SetEase(Ease.OutBack));
			sequence.OnComplete(() =>
			{
				// Snaps rotation to exactly zero once the OutBack overshoot ends.
				card.localRotation = Quaternion.identity;
			});
			sequence.Play();
			ActiveTweenPool.Instance.Add(GetHashCode(), sequence);

			return sequence;
		}

		public Tween Hide()
		{
			// Uses the tilt from Show but without the ±5 degree Z term, and leaves the card
			// inactive when done.
			ActiveTweenPool.Instance.Kill(GetHashCode(), false);

			float defaultPositionX = RATIO_X;
			float defaultPositionY = RATIO_Y;
			float defaultPositionZ = RATIO_Z;

			var deltaPosition = startPosition - defaultPosition;
			float deltaPositionX = deltaPosition.y * defaultPositionX;
			float deltaPositionY = deltaPosition.x * defaultPositionY;
			float deltaPositionZ = (deltaPosition.x * defaultPositionZ * -deltaPosition.y * defaultPositionZ);

			var sequence = DOTween.Sequence();
			sequence.Join(card.DOLocalRotateQuaternion(Quaternion.Euler(deltaPositionX, deltaPositionY, deltaPositionZ), HIDE_DURATION).SetEase(Ease.InCubic));
			sequence.Join(card.DOLocalMove(startPosition, HIDE_DURATION).SetEase(Ease.InCubic));
			sequence.Join(card.DOScale(new Vector3(START_SCALE, START_SCALE, 1), HIDE_DURATION).SetEase(Ease.InCubic));
			sequence.OnComplete(() =>
			{
				card.gameObject.SetActive(false);
			});
            sequence.Play();
			ActiveTweenPool.Instance.Add(GetHashCode(), sequence);

			return sequence;
		}

		/// <summary>
		/// Recaptures the resting position from the new target, so the target should already be at
		/// rest when this is called.
		/// </summary>
		public void SetCard(Transform target)
		{
			card						= target;
			UpdateDefaultPosition();
		}

		public void UpdateDefaultPosition()
		{
			defaultPosition = card.localPosition;
			defaultPosition.z = 0.0f;
		}
	}
}
