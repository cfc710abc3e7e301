/*
 * Turns a ScrollRect into a one-page-at-a-time pager whose pages are numbered from 1 and are each
 * scrollWidth wide. AddPage adds to the page count. MovePage clamps a page number and then tweens
 * or snaps the content to that page. The drag overrides measure drag speed so that OnEndDrag can
 * choose the next, previous or same page. Every drag event and StopMovement kills the running
 * tween so it does not fight the finger.
 */
using ZenviRen.Sound;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
	internal class SpecialMissionScrollRect : ScrollRect
	{
		[System.Serializable]
		public class ScrollRectIntEvent : UnityEngine.Events.UnityEvent<int> { }

		private ScrollRectIntEvent _onIndexChanged = new ScrollRectIntEvent();

		public ScrollRectIntEvent onIndexChanged { get => _onIndexChanged; set => _onIndexChanged = value; }

		private int maxPageIndex;
		int minPageIndex = 1;
		private int curPageIndex;
		private float scrollWidth = 720;
		public int MaxPageIndex => maxPageIndex;
		public int MinPageIndex => minPageIndex;

		float curPositionX;
		float prevPositionX;
		float velocityX;
		public Tweener ScrollTween { get; set; }

		protected override void Awake()
		{
			base.Awake();
			movementType = MovementType.Elastic;
			inertia = false;
		}

		public void Init(float scrollWidth = 720)
		{
			this.scrollWidth = scrollWidth;
		}

		void Update()
		{
			if (Mathf.Abs(velocityX) > 20.0f)
			{
				float diffTime = Time.unscaledDeltaTime;
				// Decays the tracked speed by decelerationRate per second of unscaled time; once
				// it falls to 20 or below it is zeroed, so a stale value cannot later cause a page
				// flip.
				velocityX *= Mathf.Pow(decelerationRate, diffTime);
			}
			else if (velocityX != 0.0f)
			{
				velocityX = 0.0f;
			}
		}

		public void AddPage(GameObject page)
		{
			page.transform.SetParent(content, false);
			maxPageIndex++;
			horizontalNormalizedPosition = 0;
		}

		public void MovePrev()
		{
			SoundModule.PlayUISound(UISound.Click);
			MovePage(curPageIndex - 1);
		}

		public void MoveNext()
		{
			SoundModule.PlayUISound(UISound.Click);
			MovePage(curPageIndex + 1);
		}

		public void MovePage(int index, float durationSec = 0.5f)
		{
			PlayerPrefs.SetInt("SpecialMission_PreviousPageIndex", index);

			curPageIndex = Mathf.Clamp(index, minPageIndex, MaxPageIndex);
			// Targets the centre of the page: with a width of 720, page 1 gives -360 and page 2
			// gives -(720 + 360) = -1080.
			curPositionX = (((curPageIndex - 1) * scrollWidth) + (scrollWidth * 0.5f)) * -1;
			if (durationSec > 0)
				ScrollTween = content.DOLocalMoveX(curPositionX, durationSec).SetEase(Ease.OutExpo);
			else
			{
				Vector3 pos = content.localPosition;
				pos.x = curPositionX;
				content.localPosition = pos;
			}
			_onIndexChanged.Invoke(curPageIndex);
		}

		public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnDrag(eventData);
			StopTweener();
			float diffTime = Time.unscaledDeltaTime;
			// Speed in units per second, from the change since the previous drag event; a positive
			// value means the content is moving right.
			velocityX = (content.anchoredPosition.x - prevPositionX) / diffTime;
			prevPositionX = content.anchoredPosition.x;
		}

		public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			StopTweener();
			velocityX = 0;
			prevPositionX = content.anchoredPosition.x;
		}

		public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnEndDrag(eventData);
			StopTweener();

			// Positive when the content has been dragged left of the current page centre. A drag
			// of more than 100 units changes page by distance; otherwise a flick faster than 200
			// per second decides, and a short slow drag snaps back in 0.2 s.
			float diffPosX = curPositionX - content.localPosition.x;

			if (Mathf.Abs(diffPosX) > 100)
			{
				if (diffPosX > 0)
					MovePage(curPageIndex + 1);
				else
					MovePage(curPageIndex - 1);
			}
			else
			{
				if (Mathf.Abs(velocityX) > 200)
				{
					if (velocityX > 0)
						MovePage(curPageIndex - 1);
					else
						MovePage(curPageIndex + 1);
				}
				else
					MovePage(curPageIndex, 0.2f);
			}

			velocityX = 0;
		}

		public override void StopMovement()
		{
			base.StopMovement();

			StopTweener();

			velocityX = 0;
		}

		void StopTweener()
		{
			if (ScrollTween != null)
				ScrollTween.Kill();
		}
	}
}
