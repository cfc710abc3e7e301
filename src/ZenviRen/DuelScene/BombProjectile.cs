/*
 * Lobs the bomb on a parabola from its start to its target, applying the easing from its data to
 * the 0–1 progress. On completion it calls onArrive and then Despawn.
 */
using UnityEngine;
using System;
using ZenviRen.Data;
using DG.Tweening;
using IxmeZa;
using EaseDG = DG.Tweening.Ease;

namespace ZenviRen.DuelScene
{
	public class BombProjectile : BaseProjectile
	{
		public BombProjectile(ProjectileType type) : base(type){}
		
		protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
		{
			var data = ProjectileData.FloatData;
            
			obj.transform.position = fromPosition;
			Vector3 toVector = toPosition - fromPosition;
			// A configured Height of about zero means half the distance, so a 10-unit throw peaks
			// 5 units up.
			float height = Melvezo.FloatExtMethod.Approximately(data["Height"], 0)? toVector.magnitude / 2f : data["Height"];
			Vector3 upVector = height * Vector3.up;
			var tween = DOTweenEx.ToFloat(0, 1, duration, (t) =>
				{
					var pos = fromPosition + toVector * t;
					// −4t(t−1) is 0 at both ends and 1 at t 0.5, so the apex equals height.
					var additionalY = -4 * t * (t - 1);
					pos += upVector * additionalY;
                    
					obj.transform.LookAt(pos);
					obj.transform.position = pos;
				});
			tween.OnComplete(() =>
			{
				onArrive?.Invoke();
				Despawn();
			}).SetEase(ProjectileData.EaseData["Easing"]);
		}
	}
}
