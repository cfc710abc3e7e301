/*
 * Flies a missile on a randomly bowed curve, either in world space through MakePath or over a UI
 * canvas through its own Fire overload. CreatePathFunction draws the random bow once and returns a
 * function of the progress t. CreateTween drives t from 0 to 1 with the MoveEasing ease and, on
 * completion, calls onArrive and then Despawn.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ZenviRen.Data;
using DG.Tweening;
using IxmeZa;
using ZenviRen.Sound;
using EaseDG = DG.Tweening.Ease;

namespace ZenviRen.DuelScene
{
	public class GuidedMissileProjectile : BaseProjectile
	{
		public GuidedMissileProjectile(ProjectileType type) : base(type){}
		
		/// <summary>
		/// The canvas overload spawns a new object under the canvas. It computes each path point in
		/// world space and converts it to the canvas's local coordinates through the canvas's world
		/// camera. It reads Duration, so Initialize must already have run, and it does not go
		/// through the base Fire.
		/// </summary>
		public void Fire(Canvas canvas, Vector3 fromPosition, Vector3 toPosition, Action onArrive)
		{
			var canvasRect = canvas.GetComponent<RectTransform>();
			var obj = CreateObject(canvas.transform);
			
			obj.transform.localPosition = CameraEx.WorldToCanvasPosition(canvas.worldCamera, canvasRect, fromPosition);
			var trailRederers = obj.GetComponentsInChildren<TrailRenderer>(true);
			foreach (var render in trailRederers)
			{
             	render.Clear();
			}

			var func = CreatePathFunction(fromPosition, toPosition);
			{
				Action<float> onUpdate = (t) =>
				{
					var v3 = func(t);
					var v2 = CameraEx.WorldToCanvasPosition(canvas.worldCamera, canvasRect, v3);
					obj.transform.localPosition = v2;
				};
				CreateTween(Duration, onUpdate, onArrive);
				SoundModule.PlayTagSound(obj);
			}
		}

		protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
		{
			var func = CreatePathFunction(fromPosition, toPosition);
			{
				Action<float> onUpdate = (t) =>
				{
					var pos = func(t);
		            obj.transform.position = pos;
				};
				CreateTween(duration, onUpdate, onArrive);
			}
		}

		private Func<float, Vector3> CreatePathFunction(Vector3 fromPosition, Vector3 toPosition)
		{
			var toVector = toPosition - fromPosition;
			var toVector_normalized = toVector.normalized;
			var data = ProjectileData.FloatData;
			
			// The bow direction blends the travel direction toward up by UpPercent. It is then
			// turned about the travel axis by a random angle between RotateMin and RotateMax and
			// scaled by a random length between LengthMin and LengthMax.
			var upNormalVector = Vector3.Lerp(toVector_normalized, Vector3.up, data["UpPercent"]);
			float length = UnityEngine.Random.Range(data["LengthMin"], data["LengthMax"]);
			float rand = UnityEngine.Random.Range(data["RotateMin"], data["RotateMax"]);
			Vector3 realVector = Quaternion.AngleAxis(rand, toVector_normalized) * upNormalVector * length;

			return  (t) =>
			{
				// The start is reached at t 0 and the target at t 1. At t 0.5 the point is the
				// start plus the full bow plus a quarter of the travel vector.
				var pos = fromPosition + 4 * t * (1 - t) * realVector + t * t * toVector;
				return pos;
			};
		}

		private Tween CreateTween(float duration, Action<float> onUpdate, Action onArrive)
		{
			var tween = DOTweenEx.ToFloat(0, 1, duration, onUpdate);
			tween.OnComplete(() =>
			{
				onArrive?.Invoke();
				Despawn();
			});
			tween.SetEase(ProjectileData.EaseData["MoveEasing"]);
			return tween;
		}
	}
}
