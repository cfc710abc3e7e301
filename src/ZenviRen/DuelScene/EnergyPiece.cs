/*
 * Sends an energy piece from its start to its target along a quadratic curve. The curve first
 * bulges away from the target in a random direction and then accelerates in, using the easing from
 * its data. On completion it calls onArrive and then Despawn.
 */
using DG.Tweening;
using UnityEngine;
using System;
using Melvezo;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	internal class EnergyPiece : BaseProjectile
	{
		public EnergyPiece(ProjectileType type) : base(type){}
		
		protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
		{
			var data = ProjectileData.FloatData;
			var ease = ProjectileData.EaseData;
			var originPosition = fromPosition;
			Vector3 toVector = toPosition - fromPosition;
			Vector3 toVector_normalized = toVector.normalized;
			Vector3 normalPosition = -1 * toVector_normalized;
			Vector3 lerpNormalPosition = Vector3.Lerp(normalPosition, Vector3.up, data["LerpConstant"]);
			float length = data["PieceLength"] * UnityEngine.Random.Range(data["PieceLengthMin"], data["PieceLengthMax"]);
			float rand = UnityEngine.Random.Range(0f, 360f);
			// The bulge starts from the backward direction and is tilted toward up by
			// LerpConstant. It is then spun by a random angle of 0–360 degrees about the backward
			// axis and scaled by PieceLength times a random factor between PieceLengthMin and
			// PieceLengthMax.
			Vector3 realVector = Quaternion.AngleAxis(rand, normalPosition) * lerpNormalPosition * length;
				
			var sortingGroup = obj.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>();
			sortingGroup.sortingOrder = 1;

			obj.transform.position = fromPosition;
			var tween = DOTweenEx.ToFloat(0, 1, duration, t =>
			{
				// At t 0 this is the start and at t 1 the target. At t 0.5 it is the start plus
				// the full bulge plus a quarter of the travel vector.
				var pos = originPosition + 4 * t * (1 - t) * realVector + t * t * toVector;
				obj.transform.position = pos;
			});
			tween.OnComplete(() =>
			{
				onArrive?.Invoke();
				Despawn();
			});
			tween.SetEase(ease["PieceEasing"]);
		}
	}
}
