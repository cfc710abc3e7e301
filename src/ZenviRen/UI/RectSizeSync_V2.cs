/*
 * Drives the size of each listed target RectTransform from this object's rect size plus a
 * per-target margin, on the axes chosen for that target. Enabling this component or changing its
 * dimensions starts a coroutine that updates all targets one frame later. After resizing, any
 * Graphic on a target is marked fully dirty so it redraws at the new size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	[ExecuteInEditMode]
	public class RectSizeSync_V2 : UIBehaviour
	{
		[Serializable]
		public class TargetData
		{
			public RectTransform Target;

			[HorizontalGroup("Horizontal", 0f, 0, 0, 0)]
			[LabelText("Horizontal")]
			public bool HorizontalFit;

			[HorizontalGroup("Vertical", 0f, 0, 0, 0)]
			[LabelText("Vertical")]
			public bool VerticalFit;

			[HorizontalGroup("Horizontal", 0f, 0, 0, 0)]
			[LabelText("Margin")]
			public int HorizontalMargin;

			[HorizontalGroup("Vertical", 0f, 0, 0, 0)]
			[LabelText("Margin")]
			public int VerticalMargin;
		}

		[SerializeField]
		private List<TargetData> targetDataList = new List<TargetData>();

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();
			SetDirty();
		}

		/// <summary>
		/// Adding an entry does not resize anything. The new target is updated on the next enable
		/// or dimension change.
		/// </summary>
		public void AddTargetData(TargetData targetData)
		{
			targetDataList.Add(targetData);
		}

		private void SetDirty()
		{
			if (!IsActive())
			{
				return;
			}
			// Each call starts its own coroutine, so several changes in one frame lead to several
			// updates on the next frame.
			StartCoroutine(DelayedUpdateSize());
		}

		private IEnumerator DelayedUpdateSize()
		{
			yield return null;
			UpdateSize();
		}

		private void UpdateSize()
		{
			RectTransform rectTransform = base.transform as RectTransform;
			foreach (TargetData target in targetDataList)
			{
				if (target.Target == null)
				{
					continue;
				}
				Vector2 size = target.Target.rect.size;
				if (target.HorizontalFit)
				{
					// For example, this rect 300 wide with a margin of -20 sets the target's width
					// to 280. Axes that are not fitted keep the target's current size.
					size.x = rectTransform.rect.size.x + (float)target.HorizontalMargin;
				}
				if (target.VerticalFit)
				{
					size.y = rectTransform.rect.size.y + (float)target.VerticalMargin;
				}
				target.Target.SetSizeWithCurrentAnchors(size);
				Graphic component = target.Target.GetComponent<Graphic>();
				if (component != null)
				{
					component.SetAllDirty();
				}
			}
		}
	}
}
