/*
 * Rotates a leader card through a queue of child card layouts. The front of the queue is the
 * visible card, and the rest wait at outPossitionX with alpha 0. InitLeader shows data on the
 * front card instantly. SetLeader animates the front card out, brings the next one in after a
 * delay with the new data, and moves the old front card to the back.
 */
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI.DeckEditor
{
	public class LeaderCardSlot : MVUIPartBehaviour
	{
		[SerializeField, FoldoutGroup("Leader Animation")]
		private float inPossitionX;

		/// <summary>
		/// Order cycles each time SetLeader re-enqueues the outgoing card.
		/// </summary>
		Queue<CardViewLayout> leaderCardQueue;

		[SerializeField, FoldoutGroup("Leader Animation")]
		private float outPossitionX = -400;
		[SerializeField, FoldoutGroup("Leader Animation")]
		private float duration = 0.4f;
		[SerializeField, FoldoutGroup("Leader Animation")]
		private float delay = 0.25f;
		[SerializeField, FoldoutGroup("Leader Animation")]
		private Ease outEase = Ease.InExpo;
		[SerializeField, FoldoutGroup("Leader Animation")]
		private Ease inEase = Ease.OutBack;

		protected override void Awake()
		{
			base.Awake();

			leaderCardQueue = new Queue<CardViewLayout>(GetComponentsInChildren<CardViewLayout>(transform));

			foreach (var card in leaderCardQueue)
			{
				card.transform.localPosition = card.transform.localPosition.OverrideX(outPossitionX);
				// Adds the CanvasGroup that SetLeader later fetches with plain GetComponent.
				card.GetOrAddComponent<CanvasGroup>().alpha = 0;
			}
		}

		public void InitLeader(CardData data)
		{
			var current = leaderCardQueue.Peek();
			current.Set(data, 1);
			current.transform.localPosition = current.transform.localPosition.OverrideX(0);
			current.GetOrAddComponent<CanvasGroup>().alpha = 1;
		}

		public void SetLeader(CardData data) 
		{
			ActiveTweenPool.Instance.Kill(this.GetHashCode(), true);

			// Needs at least two cards: with one, the Peek below runs on an empty queue and throws
			// InvalidOperationException. With [A, B], A slides out, B slides in, and the queue
			// becomes [B, A].
			var outTarget = leaderCardQueue.Dequeue();
			var outTargetCanvasGroup = outTarget.GetComponent<CanvasGroup>();
			Sequence outSequence = DOTween.Sequence();
			outSequence.Append(outTarget.transform.DOLocalMoveX(outPossitionX, duration).SetEase(outEase));
			outSequence.Join(DOTween.To(() => outTargetCanvasGroup.alpha, a => outTargetCanvasGroup.alpha = a, 0, duration).SetEase(outEase));
			
			var inTarget = leaderCardQueue.Peek();
			var inTargetCanvasGroup = inTarget.GetComponent<CanvasGroup>();
			Sequence inSequence = DOTween.Sequence();
			inSequence.Append(inTarget.transform.DOLocalMoveX(inPossitionX, duration).SetEase(inEase));
			inSequence.Join(DOTween.To(() => inTargetCanvasGroup.alpha, a => inTargetCanvasGroup.alpha = a, 1, duration).SetEase(inEase));

			Sequence seq = DOTween.Sequence();
			seq.Append(outSequence);
			// Incoming tweens start after delay; at the defaults the whole sequence lasts 0.25 +
			// 0.4 = 0.65 s.
			seq.Insert(delay, inSequence);
			seq.Play();

			// Data is applied as soon as the sequence is built, before its delayed slide-in
			// begins.
			inTarget.Set(data, 1);
			leaderCardQueue.Enqueue(outTarget);
			ActiveTweenPool.Instance.Add(this.GetHashCode(), seq);
		}
	}
}
