/*
 * Turns this object so that it points from a start position to an end position. Both positions are
 * flattened onto the plane chosen by TargetField. The angle is measured from that plane's
 * reference axis and mapped to 0–360 degrees. It is then written into the one local Euler
 * component chosen by ApplyTarget, leaving the other two unchanged.
 */
namespace ZenviRen.Presentation
{
	using System;
	using Melvezo;
	using UnityEngine;

	[Serializable]
	public partial class EffectRotationHelper : MonoBehaviour
	{
		/// <summary>
		/// Local 기준으로 실행됨
		/// </summary>
		/// <param name="startPos">시점 위치 (로컬 기준)</param>
		/// <param name="endPos">목표 위치 (로컬 기준)</param>
		public void Process(Vector3 startPos, Vector3 endPos)
		{
			float angle = CalculateAngle(startPos, endPos, GetAxis());

			Apply(angle);
		}

		public void Process(Vector3 startPos, Vector3 endPos, Func<float, float> interruptAction)
		{
			float angle = CalculateAngle(startPos, endPos, GetAxis());

			// The callback gets the computed angle and may change it before it is applied.
			Apply(interruptAction(angle));
		}

		/// <summary>
		/// Gives the reference direction that zero degrees is measured from: forward for XZ, up for
		/// XY and YZ. Any other TargetField value throws.
		/// </summary>
		public Vector3 GetAxis()
		{
			switch (TargetField)
			{
				case TargetFieldEnum.XZ:
					return Vector3.forward;
				case TargetFieldEnum.XY:
					return Vector3.up;
				case TargetFieldEnum.YZ:
					return Vector3.up;
			}

			throw new ArgumentOutOfRangeException();
		}

		private float CalculateDirection(Vector3 unitVector, Vector3 axis)
		{
			// The cross product's component normal to the plane tells which side of the axis the
			// direction lies on. Anticlockwise flips that sign.
			var cross = Vector3.Cross(axis, unitVector).normalized;
			var directionDegree = RotationType != RotationEnum.Anticlockwise ? 1 : -1;

			switch (TargetField)
			{
				case TargetFieldEnum.XZ:
					return directionDegree * cross.y;
				case TargetFieldEnum.XY:
					return directionDegree * cross.z;
				case TargetFieldEnum.YZ:
					return directionDegree * cross.x;
			}

			throw new ArgumentOutOfRangeException();
		}

		private Vector3 IgnoreIrrelevantAxisValue(Vector3 value)
		{
			switch (TargetField)
			{
				case TargetFieldEnum.XZ:
					return value.OverrideY(0);
				case TargetFieldEnum.XY:
					return value.OverrideZ(0);
				case TargetFieldEnum.YZ:
					return value.OverrideX(0);
			}

			throw new ArgumentOutOfRangeException();
		}

		private void Apply(float angle)
		{
			// Only the selected Euler component is replaced; the other two keep their current
			// local values.
			var original = transform.localEulerAngles;

			switch (ApplyTarget)
			{
				case ApplyTargetEnum.LocalAngleX:
					transform.localEulerAngles = original.OverrideX(angle);
					break;
				case ApplyTargetEnum.LocalAngleY:
					transform.localEulerAngles = original.OverrideY(angle);
					break;
				case ApplyTargetEnum.LocalAngleZ:
					transform.localEulerAngles = original.OverrideZ(angle);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public float CalculateAngle(Vector3 startPos, Vector3 endPos, Vector3 axis)
		{
			// Coordinates outside the plane are zeroed, so only movement within the plane affects
			// the angle.
			startPos = IgnoreIrrelevantAxisValue(startPos);
			endPos = IgnoreIrrelevantAxisValue(endPos);

			Vector3 unitVector = (endPos - startPos).normalized;

			// Acos only yields 0–180 degrees; the side test below maps the other half onto
			// 180–360. Example, XZ plane with axis forward: a direction of (1,0,0) gives dot 0, so
			// 90°, and cross.y is 1, so the result stays 90. A direction of (-1,0,0) gives cross.y
			// -1, so the result is 360-90 = 270. Identical points give a zero vector, so 90° with
			// no flip.
			var angleRad = Mathf.Acos(Vector3.Dot(unitVector, axis));
			var angle = angleRad * Mathf.Rad2Deg;

			var direction = CalculateDirection(unitVector, axis);

			if (direction < 0)
			{
				angle = 360.0f - angle;
			}

			return angle;
		}
	}
}
