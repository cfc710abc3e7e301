/*
 * An endless marquee that scrolls copies of a sample text across a viewport. Init sets the string,
 * destroys any existing copies, and sets the sample pivot for the direction. Play restarts the
 * IFlowText coroutine chore, which builds a strip (a head copy with spaced child copies) and
 * tweens it repeatedly. Stop cancels the chore, kills the tweens and returns the copies to a pool
 * under poolRoot. Init must be called before Play, since Play does nothing without text.
 */
using ZenviRen.Localization;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public class FlowText : MVUIPartBehaviour
	{
		public enum Direction
		{
			RightToLeft, LeftToRight,
		}

		[SerializeField]
		private RectTransform viewport;

		[SerializeField]
		private Transform poolRoot;

		[SerializeField]
		private RectTransform sample;

		[SerializeField]
		private float speed = 1f;

		[SerializeField]
		private Direction direction = Direction.RightToLeft;

		private Chore flowChore;

		private Queue<RectTransform> textPool = new Queue<RectTransform>();

		private string textValue;

		/// <summary>
		/// Gap between neighbouring copies, added to the sample's preferred width for each step.
		/// </summary>
		private int space = 50;

		/// <summary>
		/// Head copy of the current strip; null makes the next loop pass build a new strip.
		/// </summary>
		private RectTransform text;

		protected override void Awake()
		{
			base.Awake();

			sample.GetComponent<Text>().CheckDefaultFont().text = string.Empty;
			viewport.pivot = new Vector2(0.5f, 0.5f);

			// Created once and reused by every Play; Stop cancels it.
			flowChore = Chore.Create(IFlowText);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Stop();
		}

		public void Init(string text)
		{
			textValue = text;

			sample.GetComponent<Text>().CheckDefaultFont().text = text;

            // Destroys live copies and pooled ones, so that no copies of the previous text remain.
            foreach (var t in viewport.GetComponentsInChildren<Text>())
            {
                if (t != null && t.gameObject != null)
                { 
                    t.gameObject.DestroySelf();
                }
            }

			while (textPool.Count > 0)
			{
				var item = textPool.Dequeue();

				if (item != null && item.gameObject != null)
				{ 
					item.gameObject.DestroySelf();
				}
			}

			switch (direction)
			{
				case Direction.RightToLeft:
					// With the pivot on the leading edge, each copy's x position marks where its
					// text starts.
					sample.pivot = new Vector2(0f, 0.5f);
					break;
				case Direction.LeftToRight:
					sample.pivot = new Vector2(1f, 0.5f);
					break;
			}
		}

		public void Play()
		{
			if (textValue.IsNullOrEmpty())
			{
				return;
			}

			// Stopping first returns the old strip to the pool and clears text, so the loop starts
			// with a fresh spawn pass.
			Stop();

			flowChore.Execute();
		}

		public void Stop()
		{
			flowChore.Cancel();

			// Children of the strip are returned too, since Despawn reparents each one to
			// poolRoot.
			foreach (var t in viewport.GetComponentsInChildren<Text>())
			{
				ActiveTweenPool.Instance.Kill(t.GetHashCode());
				Despawn(t.rectTransform);
			}

			text = null;
		}

		private IEnumerator IFlowText()
		{
			while (true)
			{
				bool spawn = (text == null);

				float prefferedWidth = sample.GetComponent<Text>().preferredWidth;

				float viewportWidth = viewport.rect.width;
				// Example: a viewport of 600 and a text width of 200 give ceil(3) + 1 = 4 child
				// copies, plus the head copy.
				float maxItemCount = Mathf.Ceil(viewportWidth / prefferedWidth) + 1f;
				if (spawn)
				{
					text = Spawn();
					for (int i = 0; i < maxItemCount; i++)
					{
						RectTransform item = Spawn();
						item.SetParent(text);
						// Children sit one step apart; with width 200 and space 50, they are at
						// 250, 500, 750 and 1000.
						item.localPosition = item.localPosition.OverrideX((i + 1) * (prefferedWidth + space));
					}
				}

				int directionValue = direction == Direction.RightToLeft ? -1 : 1;
				float startPosX;
				float endPosX;
				if (spawn)
				{
					// Worked example (RightToLeft, viewport 600, width 200, 4 children): the first
					// pass runs from 300 to -950. Each later pass runs from -450 to -700, which is
					// exactly one 250 step, so each reset lines the copies up with their previous
					// positions.
					startPosX = viewport.rect.width * -0.5f * directionValue;
					endPosX = (viewport.rect.width * 0.5f - viewportWidth + prefferedWidth * (maxItemCount + 1) + space * (maxItemCount + 1)) * directionValue;
				}
				else
				{
					startPosX = (viewport.rect.width * 0.5f - viewportWidth + prefferedWidth * (maxItemCount - 1) + space * (maxItemCount - 1)) * directionValue;
					endPosX = (viewport.rect.width * 0.5f - viewportWidth + prefferedWidth * (maxItemCount) + space * maxItemCount) * directionValue;
				}

				// The duration grows with distance: at speed 1, 1250 units take 12.5 seconds and
				// 250 units take 2.5 seconds.
				float duration = Mathf.Abs(startPosX - endPosX) * 0.01f / speed;
				text.localPosition = new Vector3(startPosX, 0, 0);
				ActiveTweenPool.Instance.Kill(text.GetHashCode());
				ActiveTweenPool.Instance.Add(text.GetHashCode(), text.DOLocalMoveX(endPosX, duration).SetEase(Ease.Linear).Play());
				// The wait matches the tween, so the next pass resets the position only after the
				// move ends.
				yield return WaitFor.Seconds(duration);
			}
		}

		private RectTransform Spawn()
		{
			RectTransform text = null;
			// Entries destroyed while pooled come back as null and are skipped.
			while (text == null && textPool.Count > 0)
			{
				text = textPool.Dequeue();
			}
			if (text == null)
			{
				text = Instantiate<RectTransform>(sample, viewport);
			}
			text.SetParent(viewport);
			text.gameObject.SetActive(true);
			return text;
		}

		private void Despawn(RectTransform text)
		{
			textPool.Enqueue(text);
			text.SetParent(poolRoot);
			text.gameObject.SetActive(false);
		}
	}
}
