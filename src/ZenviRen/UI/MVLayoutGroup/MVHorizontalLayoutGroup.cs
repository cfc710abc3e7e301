/*
 * Lays out the group's active RectTransform children in a single left-to-right row and then either
 * resizes the group to fit them or shifts the row for center or right alignment. UpdateChildAlign
 * first places every child as if the row were left-aligned, adding up the row width as it goes. It
 * then applies one of two follow-ups: UpdateHorizontalFit widens the group to the row, or
 * UpdateHorizontalLineAlign moves all placed children by a shared offset. The layout system
 * reaches this through SetLayoutHorizontal, and the base class also calls it from its own
 * alignment path.
 */
using System.Collections.Generic;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.MVLayoutGroup
{
	public class MVHorizontalLayoutGroup : MVLayoutGroup
	{
		[SerializeField]
		private float spacing = 0f;

		[SerializeField]
		[LabelText("정렬 후 가로 길이 조정")]
		private bool updateHorizontalFit = false;

		[SerializeField]
		[EnableIf("EnableIf_isLockBound")]
		[LabelText("헤드 안쪽으로 고정")]
		private bool isLockdBound = false;

		[SerializeField]
		[LabelText("Active꺼진 객체 제외")]
		private bool excludeDeactivatedObject = true;

		protected override void UpdateChildAlign()
		{
			// Start x is the rect's left edge in local space plus the left padding. For example,
			// width 200, pivot 0.5 and left padding 10 give -100 + 10 = -90.
			float dirX = rectTransform.rect.width * -rectTransform.pivot.x + padding.left;
			float dirY = 0f;
			float dirX2 = 0f;
			// dirX2 is the horizontal alignment as a fraction of the free space: 0 for left, 0.5
			// for center and 1 for right. It is only used later to shift the finished row.
			switch (childAlignment)
			{
			case TextAnchor.UpperLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.LowerLeft:
				dirX2 = 0f;
				break;
			case TextAnchor.UpperCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.LowerCenter:
				dirX2 = 0.5f;
				break;
			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				dirX2 = 1f;
				break;
			}
			float dirY2;
			switch (childAlignment)
			{
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperRight:
				dirY2 = 1f;
				// The row's reference line sits at the top edge minus the top padding, measured
				// from the pivot.
				dirY = rectTransform.rect.height * (dirY2 - rectTransform.pivot.y) - padding.top;
				break;
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
				dirY2 = 0.5f;
				dirY = rectTransform.rect.height * (dirY2 - rectTransform.pivot.y);
				break;
			default:
				dirY2 = 0f;
				dirY = rectTransform.rect.height * (dirY2 - rectTransform.pivot.y) + padding.bottom;
				break;
			}
			float tempX = dirX;
			// Starting at -spacing means that after n children groupWidth equals the sum of their
			// widths plus (n-1) spacings. With no children it stays at -spacing.
			float groupWidth = -spacing;
			List<RectTransform> rectTransformList = new List<RectTransform>();
			for (int i = 0; i < rectTransform.childCount; i++)
			{
				RectTransform child = rectTransform.GetChild(i) as RectTransform;
				if (child == null)
				{
					continue;
				}
				if (excludeDeactivatedObject && !child.GetActiveSelf())
				{
					continue;
				}
				float width = child.rect.width;
				float height = child.rect.height;
				float num = width * child.pivot.x;
				// This offset puts the child's aligned edge on the reference line. For upper
				// alignment (dirY2 = 1), a height of 40 and pivot 0.5 give -20, so the child's
				// centre sits 20 below the line and its top edge touches it.
				float num2 = height * (child.pivot.y - dirY2);
				child.transform.localPosition = new Vector3(tempX + num, dirY + num2, child.transform.localPosition.z);
				tempX += width + spacing;
				groupWidth += width + spacing;
				rectTransformList.Add(child);
			}

			float parentWidth = rectTransform.rect.width;
			// Fitting and alignment exclude each other: with fit on, the row stays left-aligned
			// and the group grows or shrinks to match it.
			if (updateHorizontalFit)
			{
				UpdateHorizontalFit(groupWidth);
			}
			else if (dirX2 > 0f)
			{
				// With the lock on, a row wider than the group is not shifted and stays anchored
				// at the left padding.
				if (!isLockdBound || groupWidth <= parentWidth)
				{
					UpdateHorizontalLineAlign(rectTransformList, groupWidth, parentWidth, dirX2);
				}
			}
		}

		private void UpdateHorizontalLineAlign(List<RectTransform> list, float groupWidth, float parentWidth, float dirX)
		{
			// The free space inside the paddings is multiplied by the alignment fraction. For
			// example, parent 200, paddings 10 and 10, row 120 and center 0.5 give a shift of (200
			// - 20 - 120) * 0.5 = 30.
			float dis = (parentWidth - padding.left - padding.right - groupWidth) * dirX;
			foreach (RectTransform item in list)
			{
				item.localPosition = item.localPosition.OverrideX(item.localPosition.x + dis);
			}
		}

		private void UpdateHorizontalFit(float groupWidth)
		{
			// Only the width changes: the row width plus both horizontal paddings.
			rectTransform.sizeDelta = new Vector2(groupWidth + padding.left + padding.right, rectTransform.sizeDelta.y);
		}

		/// <summary>
		/// Odin calls this to grey out the lock option whenever horizontal fit is on.
		/// </summary>
		private bool EnableIf_isLockBound()
		{
			return !updateHorizontalFit;
		}

		public override void SetLayoutHorizontal()
		{
			UpdateChildAlign();
		}
	}
}
