/*
 * Moves this element vertically at a rate different from the ScrollRect content it sits in, to
 * give a parallax effect. Awake records the resting y and a centering offset taken from where the
 * element sits in the content. LateUpdate recomputes y only when the scroll's normalized position
 * has changed since the last frame.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public class ParallaxVerticalScroll : UIBehaviour
	{
		[SerializeField]
		private ScrollRect scrollRect;

		private float verticalNormalizedPosition;

		private float baseY;

		private float centerY;

		[SerializeField]
		private float ratio = 1f;

		protected override void Awake()
		{
			base.Awake();
			if (scrollRect == null)
			{
				return;
			}
			baseY = base.transform.localPosition.y;
			// The element's y in content space decides whether it lies below the first viewport
			// height. Only elements beyond that get a centering offset.
			float y = scrollRect.content.InverseTransformPoint(base.transform.position).y;
			float num = scrollRect.viewport.rect.size.y * 0.5f;
			if (y > scrollRect.viewport.rect.size.y)
			{
				// For example, a viewport of 400 and y = 1000 give max(1000 - 200, 200) = 800.
				centerY = Mathf.Max(y - num, num);
			}
			else
			{
				centerY = 0f;
			}
		}

		private void LateUpdate()
		{
			if (!(scrollRect == null) && verticalNormalizedPosition != scrollRect.verticalNormalizedPosition)
			{
				verticalNormalizedPosition = scrollRect.verticalNormalizedPosition;
				float y = scrollRect.content.anchoredPosition.y;
				// A ratio of 1 leaves the element at baseY. With ratio 3, content y 100 and
				// centerY 0, the element moves to baseY + 100 * 2 * 0.5 = baseY + 100.
				float y2 = baseY + (y + centerY) * (ratio - 1f) * 0.5f;
				Vector3 localPosition = base.transform.localPosition;
				localPosition.y = y2;
				base.transform.localPosition = localPosition;
			}
		}
	}
}
