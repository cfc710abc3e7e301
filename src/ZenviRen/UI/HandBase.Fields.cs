using DG.Tweening;
using UnityEngine;

namespace ZenviRen.UI
{
	public abstract partial class HandBase
	{
		[SerializeField]
		private float radius;
		[SerializeField]
		private float centerAngle;
		[SerializeField]
		private float handAngleMax;
		[SerializeField]
		private float gapMaxAngle;
		[SerializeField]
		private float centerX;
		[SerializeField]
		private float centerY;
		[SerializeField]
		private float cardSpriteScale = 1.0f;

		/// <summary>
		/// How long, and with which ease, cards move to their new places when the hand changes.
		/// </summary>
		protected float addTweenDuration;
		protected Ease addTweenEase;

		/// <summary>
		/// Lays every card out at its place in the fan.
		/// </summary>
		public abstract void UpdatePositions();

		public abstract Vector3 CalculatePosition(int index);

		public abstract Quaternion CalculateRotation(int index);
	}
}
