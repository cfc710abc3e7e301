/*
 * Gives a parallax tilt to UI layers from the device's accelerometer. Each LateUpdate smooths the
 * x and y acceleration through moving averages and scales the results into angles. It then moves
 * every CutboxDepth's RectTransform by its depth.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.Presentation
{
	public partial class GyroscopeMover : MonoBehaviour
	{
		private void Start()
		{
			foreach (var cutboxDepth in CutboxDepthList)
			{
				cutboxDepth.Initialize();
			}

			setaX = 0;
			setaY = 0;

			// MaxDegree·π/360 equals half of MaxDegree in radians. With 30 this is about 0.262 rad
			// (15°), so smoothed input in [-1,1] tilts at most ±MaxDegree/2.
			maxRadian = MaxDegree * Mathf.PI / 360;

			Input.gyro.updateInterval = 0.5f;
		}

		private void LateUpdate()
		{
			setaX = maxRadian * xValue.GetCurrentMoveAverage(Input.acceleration.x * 2);
			setaY = maxRadian * yValue.GetCurrentMoveAverage(Input.acceleration.y + 0.8f);

			foreach (var cutboxDepth in CutboxDepthList)
			{
				cutboxDepth.UpdatePosition(setaX, setaY);
			}
		}

		[System.Serializable]
		public class VanishingPoint
		{
		}

		[System.Serializable]
		public partial class CutboxDepth
		{
			public CutboxDepth()
			{
				DistortionByAngle = true;
			}

			public void Initialize()
			{
				// Without an Object the transform stays unset, and UpdatePosition then does
				// nothing for this entry.
				if (!Object)
				{
					return;
				}

				transform = Object.GetComponent<RectTransform>();

				initX = transform.anchoredPosition.x;
				initY = transform.anchoredPosition.y;
			}

			public void UpdatePosition(float setaX, float setaY)
			{
				if (!transform)
				{
					return;
				}

				// Rotates the point (initX, Depth) by the angle. At angle 0 this gives initX, and
				// deeper layers shift further as the angle grows.
				var newX = -1*Mathf.Sin(setaX) * Depth + Mathf.Cos(setaX) * initX;
				var newY = -1*Mathf.Sin(setaY) * Depth + Mathf.Cos(setaY) * initY;

				transform.anchoredPosition = new Vector2(newX, newY);

				if (DistortionByAngle)
					transform.localScale = new Vector2(Mathf.Cos(setaX * 2.8f), Mathf.Cos(setaY * 2.8f));
			}
		}

		public partial class MoveAverage
		{
			public MoveAverage(int filterSize = 10)
			{
				moveList = new List<float>();

				for (var i = 0; i < filterSize; i++)
				{
					moveList.Add(0.0f);
				}
			}

			public float GetCurrentMoveAverage(float newValue)
			{
				// Input is clamped to [-1,1]. The window starts filled with zeros, so early
				// readings are damped: with size 10, a first value of 1 averages to 0.1.
				newValue = newValue > 1 ? 1 : newValue;
				newValue = newValue < -1 ? -1 : newValue;

				moveList.RemoveAt(0);
				moveList.Add(newValue);

				return moveList.Average();
			}
		}
	}
}
