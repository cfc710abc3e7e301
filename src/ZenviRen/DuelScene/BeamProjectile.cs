/*
 * Moves the beam from its start to its target with two back-to-back DOMove tweens whose durations
 * split the total by the configured Func1Ratio. onArrive is called when the first tween ends.
 * Despawn is scheduled separately by a delayed call rather than on tween completion.
 */
using UnityEngine;
using System;
using ZenviRen.Data;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.DuelScene
{
	public class BeamProjectile : BaseProjectile
	{
		public BeamProjectile(ProjectileType type) : base(type){}

		protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
		{
			var transform = obj.transform;
			var from = fromPosition;
			var to = toPosition;
			
			var sortingGroup = obj.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>();
			sortingGroup.sortingOrder = 4;
			
			transform.position = from;
			transform.LookAt(to);
			var sequence = DOTween.Sequence();
			var func1Ease = ProjectileData.EaseData["EaseFunc1"];
			var func2Ease = ProjectileData.EaseData["EaseFunc2"];
			var func1ratio = ProjectileData.FloatData["Func1Ratio"];
			// For example, a duration of 1 and a Func1Ratio of 0.7 give 0.7 s to the first tween
			// and 0.3 s to the second.
			var func2ratio = 1f - func1ratio;
			var tween1 = transform.DOMove(to, duration * func1ratio).SetEase(func1Ease);
			var tween2 = transform.DOMove(to, duration * func2ratio).SetEase(func2Ease);
			tween1.OnComplete(() =>
			{
				onArrive?.Invoke();
			});
			sequence.Append(tween1);
			sequence.Append(tween2);
			Holder.Add(sequence);

			float totalWaitTime = 0f;
			var render = obj.GetComponentsInChildren<TrailRenderer>();
			foreach (var r in render)
			{
				totalWaitTime += r.time;
			}
			var sequenceTotalTime = EffectTool.GetTotalDuration(obj);
			// Waits for the longer of the effect's own total duration and the flight time plus
			// every active trail's lifetime. For example, a duration of 0.5 with trails of 0.2 and
			// 0.3 gives 1.0, unless the effect itself lasts longer.
			var despawnWaitTime = Mathf.Max(sequenceTotalTime, duration + totalWaitTime);
			DOVirtualEx.DelayedCallFix(despawnWaitTime, Despawn);
		}
	}
}
