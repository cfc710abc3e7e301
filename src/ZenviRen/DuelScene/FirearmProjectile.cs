/*
 * Shoots the projectile in a straight line at constant speed, facing the target from the start and
 * drawn with sorting order 4. On arrival it calls onArrive and then Despawn, and the tween is
 * registered with Holder.
 */
using UnityEngine;
using System;
using ZenviRen.Data;
using Melvezo;
using DG.Tweening;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class FirearmProjectile : BaseProjectile
	{
		public FirearmProjectile(ProjectileType type) : base(type){}
		
		protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
		{
			obj.transform.position = fromPosition;
			obj.transform.LookAt(toPosition);
			
			var sortingGroup = obj.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>();
			sortingGroup.sortingOrder = 4;
			
			var tween = obj.transform.DOMove(toPosition, duration).SetEase(Ease.Linear);
			tween.OnComplete(() =>
	        {
		        onArrive?.Invoke();
		        Despawn();
	        });
			Holder.Add(tween);
		}
	}
}
