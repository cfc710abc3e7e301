/*
 * Rotates this RectTransform about Z so its angle follows the meter value. The value's position
 * between ValueMin and ValueMax is mapped onto angleMin..angleMax. While enabled, the tracker
 * marks the rotation as driven.
 */
using UnityEngine;
using DG.Tweening;

namespace ZenviRen.UI
{
	[ExecuteInEditMode]
	public class CircleMeter : Meter
	{
		public float AngleMin
		{
			get { return angleMin; }
			set { angleMin = value; Apply(); }
		}

		public float AngleMax
		{
			get { return angleMax; }
			set { angleMax = value; Apply(); }
		}

		[SerializeField]
		private float angleMin;
		[SerializeField]
		private float angleMax;

		private DrivenRectTransformTracker tracker;

		protected override void OnEnable()
		{
			base.OnEnable();
			tracker.Add(this, transform as RectTransform, DrivenTransformProperties.Rotation);
			return;
		}

		protected override void OnDisable()
		{
			tracker.Clear();
			base.OnDisable();
			return;
		}

		protected override void OnApply()
		{
			// InverseLerp clamps to 0..1, so values outside the range hold the angle at angleMin
			// or angleMax.
			float progress = Mathf.InverseLerp(ValueMin, ValueMax, ApplyValue);
			float angle = Mathf.Lerp(angleMin, angleMax, progress);
			transform.localRotation = Quaternion.Euler(0f, 0f, angle);
			return;
		}
	}
}
