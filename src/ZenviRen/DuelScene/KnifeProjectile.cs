/*
 * Throws a knife in a straight line at constant speed toward a target shifted by a random offset,
 * unless SetRandomOffset(false) was called. The object stays hidden until the tween starts and is
 * turned to face the shifted target when the tween plays. On completion it calls onArrive and then
 * Despawn.
 */
using DG.Tweening;
using UnityEngine;
using System;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class KnifeProjectile : BaseProjectile
	{
		private bool setRandomOffset = true;
		public KnifeProjectile(ProjectileType type): base(type){}
		
		/// <summary>
		/// 미사일 발사시 도착지 옵셋 지정 
		/// </summary>
		/// <param name="active"></param>
		public void SetRandomOffset(bool active)
		{
			setRandomOffset = active;
		}
		
		protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
		{
			obj.SetActive(false);
			
			if (setRandomOffset)
			{
				// X and Y each move by a random amount within plus or minus their configured
				// offset; for example, a RandomOffsetX of 0.5 gives a shift in [−0.5, 0.5]. Z is
				// unchanged.
				toPosition += new Vector3(UnityEngine.Random.Range(-ProjectileData.FloatData["RandomOffsetX"],ProjectileData.FloatData["RandomOffsetX"]), UnityEngine.Random.Range(-ProjectileData.FloatData["RandomOffsetY"],ProjectileData.FloatData["RandomOffsetY"]), 0f);
			}

			obj.transform.position = fromPosition;
			var tween = obj.transform.DOMove(toPosition, duration);
			tween.SetEase(Ease.Linear);
			
			tween.OnStart(() =>
			{
				obj.SetActive(true);
			});
			tween.OnPlay(() =>
			{
				// A single LookAt is enough because the path is straight.
				obj.transform.LookAt(toPosition);
				obj.gameObject.SetActive(true);
			});
			tween.OnComplete(() =>
			{
				onArrive?.Invoke();
				Despawn();
			});
			Holder.Add(tween);
		}
	}
}
