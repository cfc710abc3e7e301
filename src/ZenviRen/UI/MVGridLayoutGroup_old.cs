/*
 * Lays out child RectTransforms left to right from the padded top-left corner and wraps to a new
 * row when a child does not fit the remaining width. Each finished row is then shifted for center
 * or right alignment. UpdateAlign can also set its own height to the rows' total. It then reports
 * that height to a parent of the same type, which stores it in childList and re-runs its own
 * layout when the height is new or has changed, so nested grids re-flow upward. Layout runs at
 * once, or one frame later through a coroutine while Unity is rebuilding layout.
 */
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public partial class MVGridLayoutGroup_old : LayoutGroup
	{
		// Begin Subclasses ====================================================

		private enum ChildAlignment
		{
			UpperLeft = 0,
			UpperCenter = 1,
			UpperRight = 2,
		}
		// End of Subclasses ===================================================

		// Begin Member Field ==================================================

		[SerializeField]
		private Vector2 spacing;
		[SerializeField]
		private ChildAlignment childAlinAlignment;

		[SerializeField]
		[Sirenix.OdinInspector.LabelText("Active꺼진 객체 제외")]
		private bool excludeDeactivatedObject = true;
		[SerializeField]
		[Sirenix.OdinInspector.LabelText("정렬 후 세로 길이 조정")]
		private bool updateVerticalFit = false;

		// End of Member Field =================================================

		// Begin Membes ========================================================

		public MVGridLayoutGroup_old()
		{
			excludeDeactivatedObject = true;
			// childList holds one pair per nested grid: the grid object and the last height it
			// reported through UpdateAlignByChild.
			childList = new List<KeyValuePair<GameObject, float>>();
		}

		protected override void Awake()
		{
			base.Awake();
			SetDirtyOverrided();
		}

		public void UpdateAlign()
		{
			// 시작 좌측 상단의 위치!
			float remainingWidth = rectTransform.rect.width;
			float maxHeight = 0f;
			float totalHeight = 0f;
			// These are pivot-relative coordinates of the padded top-left corner. Example: width
			// 400, pivot x 0.5 and left padding 10 give startX = -200 + 10 = -190.
			float startX = (rectTransform.rect.width * -rectTransform.pivot.x) + padding.left;
			float startY = (rectTransform.rect.height * (1f - rectTransform.pivot.y)) - padding.top;
			float currentX = startX;
			float currentY = startY;
			float remainingHorizontalSpace = remainingWidth;
			List<RectTransform> currentLineRectTransforms = new List<RectTransform>();

			for (int i = 0; i < rectTransform.childCount; ++i)
			{
				var child = (rectTransform.GetChild(i) as RectTransform);
				if (child == null) continue;
				if (excludeDeactivatedObject == true && child.GetActiveSelf() == false) continue;

				var childWidth = child.rect.width;
				var childHeight = child.rect.height;
				var childPivotX = child.rect.width * child.pivot.x;
				var childPivotY = child.rect.height * (1f - child.pivot.y);

				// The child that does not fit opens the next row. It is placed at startX, one
				// previous-row height plus spacing lower. The row just finished is aligned with
				// its own leftover space before the list is cleared, and this child is added to
				// the new list afterwards.
				if (childWidth > remainingHorizontalSpace == true)
				{
					child.transform.localPosition = new Vector3(startX + childPivotX, currentY - maxHeight - spacing.y - childPivotY, child.transform.localPosition.z);
					currentX = startX + childWidth + spacing.x;
					currentY = currentY - maxHeight - spacing.y;
					maxHeight = childHeight;
					totalHeight += maxHeight + spacing.y;

					// 시작위치 전환 필요시, 정렬을 실시하고 초기화!
					UpdateLineAlign(currentLineRectTransforms, remainingHorizontalSpace);
					currentLineRectTransforms.Clear();
				}
				else
				{
					child.transform.localPosition = new Vector3(currentX + childPivotX, currentY - childPivotY, child.transform.localPosition.z);
					currentX = currentX + childWidth + spacing.x;
					// totalHeight grows only by how far this child exceeds the row's tallest so
					// far, so each row contributes its maximum height once.
					totalHeight += Mathf.Max(0f, childHeight - maxHeight);
					maxHeight = Mathf.Max(maxHeight, childHeight);
				}

				remainingHorizontalSpace = remainingWidth - currentX + startX + spacing.x - padding.left - padding.right;
				currentLineRectTransforms.Add(child);
			}

			// 정렬의 맨 마지막 줄~
			UpdateLineAlign(currentLineRectTransforms, remainingHorizontalSpace);
			currentLineRectTransforms.Clear();

			if(updateVerticalFit == true)
			{
				UpdateVerticalFit(totalHeight);
			}

			if(transform.parent != null)
			{
				var parentGrid = transform.parent.GetComponent<MVGridLayoutGroup_old>();
				if(parentGrid != null)
				{
					// The parent stores this height and re-runs its layout only if the value is
					// new or differs from the one stored for this child.
					parentGrid.UpdateAlignByChild(this.gameObject, rectTransform.sizeDelta.y);
				}
			}
		}

		internal void UpdateAlignByChild(GameObject child, float height)
		{
			// FirstOrDefault over KeyValuePair structs returns a pair with a null Key when nothing
			// matches, which is how a first report is detected.
			var find = childList.FirstOrDefault(x => x.Key == child);
			if (find.Key == null)
			{
				childList.Add(new KeyValuePair<GameObject, float>(child, height));
				UpdateAlign();
			}
			else
			{
				if (find.Value != height)
				{
					// KeyValuePair cannot be modified, so the stored entry is replaced at its
					// index.
					childList[childList.IndexOf(find)] = new KeyValuePair<GameObject, float>(child, height);
					UpdateAlign();
				}
			}
		}

		private void UpdateLineAlign(List<RectTransform> list, float horizontalRemainingSpace)
		{
			// UpperLeft rows stay where the main pass put them.
			if (childAlinAlignment == ChildAlignment.UpperLeft) return;

			foreach(var item in list)
			{
				switch (childAlinAlignment)
				{
					case ChildAlignment.UpperCenter:
						item.localPosition += new Vector3(horizontalRemainingSpace * 0.5f, 0, 0);
						break;
					case ChildAlignment.UpperRight:
						item.localPosition += new Vector3(horizontalRemainingSpace, 0, 0);
						break;
				}
			}
		}

		private void UpdateVerticalFit(float height)
		{
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height + padding.bottom + padding.top);
		}

		protected void SetDirtyOverrided()
		{
			if (IsActive() == false) return;
			// Running during Unity's layout rebuild is deferred to the next frame through
			// DelayedSetDirty.
			if (CanvasUpdateRegistry.IsRebuildingLayout() == false)
			{
				UpdateAlign();
			}
			else
			{
				StartCoroutine(DelayedSetDirty());
			}
		}

		private IEnumerator DelayedSetDirty()
		{
			// yield return null resumes the coroutine on the following frame.
			yield return null;
			UpdateAlign();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();
			SetDirtyOverrided();
		}

		protected override void OnTransformChildrenChanged()
		{
			StartCoroutine(DelayedSetDirty());
		}

		protected override void OnDidApplyAnimationProperties()
		{
			SetDirtyOverrided();
		}

		public override void CalculateLayoutInputVertical()
		{

		}

		/// <summary>
		/// A layout pass only schedules a deferred UpdateAlign, and the vertical pass does nothing.
		/// </summary>
		public override void SetLayoutHorizontal()
		{
			StartCoroutine(DelayedSetDirty());
		}


		public override void SetLayoutVertical()
		{
			return;
		}
		// End of Membes =======================================================
	}
}
