/*
 * Flies the projectile from its start to its target along a straight line plus a vertical arc
 * whose height grows with the Z distance, and keeps it hidden until it has left the start point. A
 * float tween from 0 to 1 sets its position and facing each frame. On completion it calls onArrive
 * and then returns the object through Despawn.
 */
using ZenviRen.Presentation;
using DG.Tweening;
using UnityEngine;
using System;
using ZenviRen.Data;
using Melvezo;
using IxmeZa;

namespace ZenviRen.DuelScene
{
	public class ArrowProjectile : BaseProjectile
	{
		public ArrowProjectile(ProjectileType type) : base(type){}
		
		protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
		{
			obj.SetActive(false);
            
			var preMove = (toPosition - fromPosition);
			Vector3 preMoveVector = preMove.normalized * 1.0f;
			Vector3 toVector = toPosition - fromPosition;
			// With 4·(t−t²) peaking at 1 when t is 0.5, the arc height equals peak. For example,
			// going from z 0 to z 16 gives a peak of 2, so at mid-flight the arrow is 2 units
			// above the straight line.
			float peak = Mathf.Abs(fromPosition.z - toPosition.z) / 8f;
			bool first = true;
			var tween = DOTweenEx.ToFloat(0, 1, duration, (t) =>
			{
				var pos = toVector * t;
				var realPos = fromPosition + pos; 
				var additionalY = peak * 4 * (t - (t * t));
				realPos = realPos.OverrideY(realPos.y + additionalY);
				// The object appears only once it has moved more than one unit from the start. The
				// first flag makes the activation and the particle Play happen a single time.
				if (preMoveVector.magnitude < pos.magnitude && first)
				{
					obj.SetActive(true);
					var particle = obj.GetComponent<ParticleSystem>();
					particle.Play();
					first = false;
				}
				// Facing the new point before moving there points the arrow along its direction of
				// travel.
				obj.transform.LookAt(realPos);
                obj.transform.position = realPos;
			});
			tween.SetEase(Ease.Linear);
			tween.OnComplete(() =>
			{
				onArrive?.Invoke();
				Despawn();
			});
			Holder.Add(tween);
		}
	}
}
