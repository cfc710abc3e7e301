/*
 * Arranges child RectTransforms in wrapping lines inside the padded rect. Horizontal mode fills
 * rows left to right, and Vertical mode fills columns top to bottom. Each line is collected in a
 * list. When the next child would overflow the padded width or height, the line is shifted by its
 * leftover space times an alignment factor from childAlignment, and a new line starts. With
 * updateFit on, sizeDelta on the cross axis is set to the summed line extents plus padding. Both
 * of Unity's layout callbacks run the full arrangement.
 */
using Melvezo;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.MVLayoutGroup
{
	public class MVGridLayoutGroup : MVLayoutGroup
	{
		// Begin Subclasses ====================================================

		private enum AlignType
		{
			Horizontal = 0,
			Vertical = 1
		}

		// End of Subclasses ===================================================

		// Begin Member Field ==================================================

		[SerializeField]
		private Vector2 spacing;

		[SerializeField]
		[LabelText("$UpdateFitName")]
		private bool updateFit = false;
		[SerializeField]
		[LabelText("정렬 방향")]
		[EnumToggleButtons]
		private AlignType alignType;

		[SerializeField]
		[LabelText("Active꺼진 객체 제외")]
		private bool excludeDeactivatedObject = true;

		// End of Member Field =================================================

		// Begin Member ========================================================

		public MVGridLayoutGroup()
		{

		}

		protected override void UpdateChildAlign()
		{
			switch (alignType)
			{
				// 가로로, Vertical하게 정렬
				case AlignType.Horizontal:
					UpdateChildAlignByHorizontal();
					break;
				// 세로로, Horizontal하게 정렬
				case AlignType.Vertical:
					UpdateChildAlignByVertical();
					break;
			}
		}

		private void UpdateChildAlignByHorizontal()
		{
			/* 좌측 상단 시작점 계산*/
			// 본문에서만 사용하는 기준 너비!
			var remainingWidth = rectTransform.rect.width - padding.left - padding.right;
			// 왼쪽의 시작!
			var startX = (rectTransform.rect.width * -rectTransform.pivot.x) + padding.left;
			// 윗 쪽의 시작!
			var startY = (rectTransform.rect.height * (1f - rectTransform.pivot.y)) - padding.top;

			/* childAlignment의 정렬 방식 체크! */
			float dirX = 0f, dirY = 0f;
			// dirX is the fraction of a row's leftover width added before it: 0 for left, 0.5 for
			// center, 1 for right.
			switch (childAlignment)
			{
				case TextAnchor.UpperLeft:
				case TextAnchor.MiddleLeft:
				case TextAnchor.LowerLeft:
					dirX = 0f;
					break;
				case TextAnchor.UpperCenter:
				case TextAnchor.MiddleCenter:
				case TextAnchor.LowerCenter:
					dirX = 0.5f;
					break;
				case TextAnchor.UpperRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.LowerRight:
					dirX = 1f;
					break;
			}
			// dirY feeds each child's vertical offset. Example: an Upper alignment gives dirY 1,
			// so a child with pivot y 0.5 gets childPivotY = -0.5 * height and its top edge lands
			// on currentY.
			switch (childAlignment)
			{
				case TextAnchor.UpperLeft:
				case TextAnchor.UpperCenter:
				case TextAnchor.UpperRight:
					dirY = 1f;
					break;
				case TextAnchor.MiddleLeft:
				case TextAnchor.MiddleCenter:
				case TextAnchor.MiddleRight:
					dirY = 0.5f;
					break;
				case TextAnchor.LowerLeft:
				case TextAnchor.LowerCenter:
				case TextAnchor.LowerRight:
					dirY = 0f;
					break;
			}

			var currentX = startX;
			var currentY = startY;
			// Starting at -spacing makes each sum equal the exact span of what was placed. With
			// spacing 10, one 100-wide child gives -10 + 100 + 10 = 100, and a second gives 210.
			var trueWidth = -spacing.x;
			var trueHeight = -spacing.y;
			var lineWidth = -spacing.x;
			var lineHeight = -spacing.y;
			var currentLineRectTransforms = new List<RectTransform>();

			for(int i = 0; i < rectTransform.childCount; ++i)
			{
				var child = (rectTransform.GetChild(i) as RectTransform);
				if (child == null) continue;
				if (excludeDeactivatedObject == true && child.GetActiveSelf() == false) continue;

				var childWidth = child.rect.width;
				var childHeight = child.rect.height;
				var childPivotX = child.rect.width * child.pivot.x;
				var childPivotY = child.rect.height * (1f - (child.pivot.y + dirY));

				// A child wider than the padded width can trigger this on an empty line as well.
				// In that case lineHeight + spacing.y is 0, so currentY and trueHeight stay put
				// and the child goes on the still-empty line.
				if( lineWidth + spacing.x + childWidth > remainingWidth)
				{
					// 시작위치 전환 필요시, 정렬을 실시하고 초기화!
					UpdateHorizontalLineAlign(currentLineRectTransforms, lineWidth, remainingWidth, dirX);
					currentX = startX;
					currentY = currentY - lineHeight - spacing.y;
					trueWidth = -spacing.x;
					trueHeight += lineHeight + spacing.y;
					lineWidth = -spacing.x;
					lineHeight = -spacing.y;
					currentLineRectTransforms.Clear();
				}

				child.transform.localPosition = new Vector3(currentX + childPivotX, currentY + childPivotY, child.transform.localPosition.z);
				currentX = currentX + childWidth + spacing.x;
				trueWidth = trueWidth + childWidth + spacing.x;
				lineWidth = lineWidth + childWidth + spacing.x;
				lineHeight = Mathf.Max(lineHeight, childHeight);
				currentLineRectTransforms.Add(child);
			}

			// 정렬의 맨 마지막 줄 정렬
			UpdateHorizontalLineAlign(currentLineRectTransforms, lineWidth, remainingWidth, dirX);
			// Adds the last line, which the loop never closes itself.
			trueHeight += lineHeight + spacing.y;

			// 세로 길이에 따른 사이즈 조정
			if (updateFit == true)
			{
				UpdateVerticalFit(trueHeight);
			}
		}

		private void UpdateChildAlignByVertical()
		{
			/* 좌측 상단 시작점 계산*/
			// 본문에서만, 사용하는 기준 높이!
			var remainingHeight = rectTransform.rect.height - padding.top - padding.bottom;
			// 왼쪽의 시작
			var startX = (rectTransform.rect.width * -rectTransform.pivot.x) + padding.left;
			// 윗 쪽의 시작
			var startY = (rectTransform.rect.height * (1f - rectTransform.pivot.y)) - padding.top;

			/* childAlignment의 정렬 방식 체크! */
			float dirX = 0f, dirY = 0f;
			switch (childAlignment)
			{
				case TextAnchor.UpperLeft:
				case TextAnchor.MiddleLeft:
				case TextAnchor.LowerLeft:
					dirX = 0f;
					break;
				case TextAnchor.UpperCenter:
				case TextAnchor.MiddleCenter:
				case TextAnchor.LowerCenter:
					dirX = 0.5f;
					break;
				case TextAnchor.UpperRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.LowerRight:
					dirX = 1f;
					break;
			}
			switch (childAlignment)
			{
				case TextAnchor.UpperLeft:
				case TextAnchor.UpperCenter:
				case TextAnchor.UpperRight:
					dirY = 1f;
					break;
				case TextAnchor.MiddleLeft:
				case TextAnchor.MiddleCenter:
				case TextAnchor.MiddleRight:
					dirY = 0.5f;
					break;
				case TextAnchor.LowerLeft:
				case TextAnchor.LowerCenter:
				case TextAnchor.LowerRight:
					dirY = 0f;
					break;
			}

			var currentX = startX;
			var currentY = startY;
			var trueWidth = -spacing.x;
			var trueHeight = -spacing.y;
			var lineWidth = -spacing.x;
			var lineHeight = -spacing.y;
			var currentLineRectTransforms = new List<RectTransform>();

			for (int i = 0; i < rectTransform.childCount; ++i)
			{
				var child = (rectTransform.GetChild(i) as RectTransform);
				if (child == null) continue;
				if (excludeDeactivatedObject == true && child.GetActiveSelf() == false) continue;

				var childWidth = child.rect.width;
				var childHeight = child.rect.height;
				// With a Left alignment dirX is 0 and the child's left edge sits on currentX.
				// Larger dirX values move it left by that fraction of its width.
				var childPivotX = child.rect.width * (child.pivot.x - dirX);
				var childPivotY = child.rect.height * (1f - child.pivot.y);

				// A column wraps when this child would pass the padded height. On an empty column,
				// lineWidth + spacing.x is 0, so currentX does not move.
				if (lineHeight + spacing.y + childHeight > remainingHeight)
				{
					// 시작위치 전환 필요시, 정렬을 실시하고 초기화!
					UpdateVerticalLineAlign(currentLineRectTransforms, lineHeight, remainingHeight, 1f - dirY);
					currentX = currentX + lineWidth + spacing.x;
					currentY = startY;
					trueWidth = trueWidth + lineWidth + spacing.x;
					trueHeight = -spacing.y;
					lineWidth = -spacing.x;
					lineHeight = -spacing.y;
					currentLineRectTransforms.Clear();
				}

				child.transform.localPosition = new Vector3(currentX + childPivotX, currentY - childPivotY, child.transform.localPosition.z);
				currentY = currentY - childHeight - spacing.y;
				trueHeight = trueHeight + childHeight + spacing.y;
				lineWidth = Mathf.Max(lineWidth, childWidth);
				lineHeight = lineHeight + childHeight + spacing.y;
				currentLineRectTransforms.Add(child);
			}

			// 정렬의 맨 마지막 줄 정렬
			UpdateVerticalLineAlign(currentLineRectTransforms, lineHeight, remainingHeight, 1f - dirY);
			// Closes the last column, which the loop never adds itself.
			trueWidth += lineWidth + spacing.x;

			// 가로 길이에 따른 사이즈 조정
			if (updateFit == true)
			{
				UpdateHorizontalFit(trueWidth);
			}
		}

		private void UpdateHorizontalLineAlign(List<RectTransform> list, float groupWidth, float parentWidth, float dirX)
		{
			// Example: parentWidth 300, groupWidth 210 and dirX 0.5 give paddingX = 45, which
			// moves every child in the row 45 to the right.
			float paddingX = (parentWidth - groupWidth) * dirX;

			foreach(var item in list)
			{
				item.localPosition = item.localPosition.OverrideX(item.localPosition.x + paddingX);
			}
		}

		private void UpdateVerticalFit(float height)
		{
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height + padding.bottom + padding.top);
		}

		private void UpdateVerticalLineAlign(List<RectTransform> list, float groupHeight, float parentHeight, float dirY)
		{
			float padding = (parentHeight - groupHeight) * dirY;

			foreach(var item in list)
			{
				// The shift is subtracted because the y axis points up and leftover space is
				// pushed downward.
				item.localPosition = item.localPosition.OverrideY(item.localPosition.y - padding);
			}
		}

		private void UpdateHorizontalFit(float groupWidth)
		{
			rectTransform.sizeDelta = new Vector2(groupWidth + padding.left + padding.right, rectTransform.sizeDelta.y);
		}

		private bool EnableIf_isLockBound()
		{
			return updateFit == false;
		}

		private string UpdateFitName()
		{
			return alignType == AlignType.Horizontal ? "정렬 후 세로 길이 조정" : "정렬 후 가로 길이 조정";
		}

		/// <summary>
		/// Reports which childAlignment values suit the current alignType. UpperLeft suits both
		/// modes, the Upper row suits Horizontal mode, and the Left column suits Vertical mode.
		/// </summary>
		private bool IsAvailableAlign()
		{
			switch (childAlignment)
			{
				case TextAnchor.UpperLeft: return true;
				case TextAnchor.UpperCenter:
				case TextAnchor.UpperRight:
					return alignType == AlignType.Horizontal;
				case TextAnchor.MiddleLeft:
				case TextAnchor.LowerLeft:
					return alignType == AlignType.Vertical;
				case TextAnchor.MiddleCenter:
				case TextAnchor.MiddleRight:
				case TextAnchor.LowerCenter:
				case TextAnchor.LowerRight:
					return false;
			}
			return false;
		}

		/// <summary>
		/// Unity calls both layout callbacks during a rebuild, so the children are arranged twice
		/// per rebuild.
		/// </summary>
		public override void SetLayoutHorizontal()
		{
			UpdateChildAlign();
		}

		public override void SetLayoutVertical()
		{
			UpdateChildAlign();
		}
		// End of Member =======================================================
	}
}
