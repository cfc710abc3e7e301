/*
 * Stacks the group's active RectTransform children top to bottom in a single column, then either
 * resizes the group to fit them or shifts the column for middle or lower alignment.
 * UpdateChildAlign places every child as if the column were top-aligned, adding up the column
 * height. It then either sets the group height with UpdateVerticalFit or moves every placed child
 * down by one offset with UpdateVerticalLineAlign. The layout system reaches this through
 * SetLayoutVertical, and the base class also calls it directly.
 */
using System.Collections.Generic;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.UI.MVLayoutGroup
{
	public class MVVerticalLayoutGroup : MVLayoutGroup
	{
		[SerializeField]
		private float spacing = 0f;

		[SerializeField]
		[LabelText("정렬 후 세로 길이 조정")]
		private bool updateVerticalFit = false;

		[SerializeField]
		[EnableIf("EnableIf_isLockBound")]
		[LabelText("헤드 안쪽으로 고정")]
		private bool isLockdBound = false;

		[SerializeField]
		[LabelText("Active꺼진 객체 제외")]
		private bool excludeDeactivatedObject = true;

		protected override void UpdateChildAlign()
		{
			float dirX = 0f;
			// Start y is the top edge in local space minus the top padding. For example, height
			// 300, pivot 0.5 and top padding 10 give 150 - 10 = 140.
			float dirY = rectTransform.rect.height * (1f - rectTransform.pivot.y) - padding.top;
			float dirX2 = 0f;
			float dirY2 = 0f;
			switch (childAlignment)
			{
			case TextAnchor.UpperLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.LowerLeft:
				dirX2 = 0f;
				// The column's vertical reference line is the left edge plus the left padding, the
				// centre, or the right edge minus the right padding, depending on the alignment.
				dirX = rectTransform.rect.width * (dirX2 - rectTransform.pivot.x) + padding.left;
				break;
			case TextAnchor.UpperCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.LowerCenter:
				dirX2 = 0.5f;
				dirX = rectTransform.rect.width * (dirX2 - rectTransform.pivot.x);
				break;
			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				dirX2 = 1f;
				dirX = rectTransform.rect.width * (dirX2 - rectTransform.pivot.x) - padding.right;
				break;
			}
			switch (childAlignment)
			{
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperRight:
				dirY2 = 1f;
				break;
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
				dirY2 = 0.5f;
				break;
			default:
				dirY2 = 0f;
				break;
			}
			float tempY = dirY;
			// Starting at -spacing makes groupHeight the sum of the heights plus (n-1) spacings
			// after n children, and -spacing when there are none.
			float groupHeight = -spacing;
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
				// This shifts the child so that its aligned side sits on the reference line.
				// Center alignment (0.5) with pivot 0.5 gives 0, which centres the child on the
				// line.
				float num = width * (child.pivot.x - dirX2);
				// This offset puts the child's top edge at the current cursor, whatever its pivot.
				float num2 = height * (1f - child.pivot.y);
				child.transform.localPosition = new Vector3(dirX + num, tempY - num2, child.transform.localPosition.z);
				tempY -= height + spacing;
				groupHeight += height + spacing;
				rectTransformList.Add(child);
			}
			float parentHeight = rectTransform.rect.height;
			if (updateVerticalFit)
			{
				UpdateVerticalFit(groupHeight);
			}
			else if (dirY2 < 1f)
			{
				if (!isLockdBound || groupHeight <= parentHeight)
				{
					UpdateVerticalLineAlign(rectTransformList, groupHeight, parentHeight, 1f - dirY2);
				}
			}
		}

		private void UpdateVerticalLineAlign(List<RectTransform> list, float groupHeight, float parentHeight, float dirY)
		{
			// For example, parent 300, paddings 10 and 10, column 180 and lower alignment give
			// (300 - 20 - 180) * 1 = 100. That moves every child down by 100.
			float dis = (parentHeight - padding.top - padding.bottom - groupHeight) * dirY;
			foreach (RectTransform item in list)
			{
				item.localPosition = item.localPosition.OverrideY(item.localPosition.y - dis);
			}
		}

		private void UpdateVerticalFit(float groupHeight)
		{
			// Only the height changes: the column height plus both vertical paddings.
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, groupHeight + padding.top + padding.bottom);
		}

		private bool EnableIf_isLockBound()
		{
			return !updateVerticalFit;
		}

		public override void SetLayoutVertical()
		{
			UpdateChildAlign();
		}
	}
}
