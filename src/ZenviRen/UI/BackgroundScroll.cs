/*
 * Shifts this element along one axis in step with a ScrollRect's normalized position. The value
 * 0..1 is mapped linearly onto a span equal to the canvas size minus the element's own size,
 * centered on local zero. Awake caches both RectTransforms and calls LateUpdate once, so the
 * element is placed before the first frame. Later frames reposition it only when the normalized
 * value changes. A horizontal ScrollRect takes precedence, and the vertical branch runs only when
 * horizontal scrolling is off.
 */
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public class BackgroundScroll : UIBehaviour
	{
		// Begin Member Field ==================================================

		[SerializeField]
		private ScrollRect scrollRect;
		[SerializeField]
		private bool isReverse = false;
		[SerializeField]
		private bool isClamped = false;

		/// <summary>
		/// Last applied position. It starts at 0, so an initial scroll value of exactly 0 leaves
		/// the element where it already is.
		/// </summary>
		private float normalizedPosition = 0f;
		private RectTransform canvasRectTransform;
		private RectTransform rectTransform;

		// End of Member Field =================================================

		// Begin Members =======================================================

		protected override void Awake()
		{
			base.Awake();
			// Uses the first Canvas found under this hierarchy's root as the reference size for
			// the movement span.
			canvasRectTransform = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>();
			rectTransform = GetComponent<RectTransform>();
			LateUpdate();
		}

		private void LateUpdate()
		{
			if( scrollRect == null)
			{
				return;
			}

			if( scrollRect.horizontal == true)
			{
				// Clamping keeps elastic overscroll from pushing the element past its end
				// positions. Without it, the offset follows the overshoot.
				float curNormalizedPos = isClamped ? Mathf.Clamp(scrollRect.horizontalNormalizedPosition, 0f, 1f) :
					scrollRect.horizontalNormalizedPosition;
				if( normalizedPosition != curNormalizedPos)
				{
					normalizedPosition = curNormalizedPos;
					float maxMoveWidth = canvasRectTransform.rect.width - rectTransform.rect.width;
					var localPos = transform.localPosition;
					if( isReverse == true)
					{
						// Example: canvas 1000 wide and element 1400 wide give maxMoveWidth -400.
						// At n = 0.25, the reversed x is -200 + 100 = -100 and the unreversed x is
						// -200 + 300 = 100.
						localPos.x = maxMoveWidth * 0.5f - maxMoveWidth * normalizedPosition;
					}
					else
					{
						localPos.x = maxMoveWidth * 0.5f - maxMoveWidth * (1f - normalizedPosition);
					}

					transform.localPosition = localPos;
				}
			}
			else if( scrollRect.vertical == true)
			{
				float curNormalizedPos = isClamped ? Mathf.Clamp(scrollRect.verticalNormalizedPosition, 0f, 1f) :
					scrollRect.verticalNormalizedPosition;
				if( normalizedPosition != curNormalizedPos)
				{
					normalizedPosition = curNormalizedPos;
					float maxMoveWeight = canvasRectTransform.rect.height - rectTransform.rect.height;
					var localPos = transform.localPosition;
					if( isReverse == true)
					{
						localPos.y = maxMoveWeight * 0.5f - maxMoveWeight * normalizedPosition;
					}
					else
					{
						localPos.y = maxMoveWeight * 0.5f - maxMoveWeight * (1f - normalizedPosition);
					}

					transform.localPosition = localPos;
				}
			}
			return;
		}

		// End of Members ======================================================
	}
}
