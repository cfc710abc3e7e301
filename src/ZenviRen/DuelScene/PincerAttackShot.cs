/*
 * Plays several combat results as one staggered attack. The constructor only stores its inputs;
 * all of the work happens in Build.
 */
using System.Collections.Generic;
using UnityEngine;

using EvtaRel.Duel;

using ZenviRen.Protocol;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class PincerAttackShot : PresentationShotBase
	{
		readonly TriggerPresentationData trigger;
		readonly List<CombatPerSlotCharacterResult> attackResults;

		public PincerAttackShot(List<CombatPerSlotCharacterResult> attackResults, TriggerPresentationData trigger)
		{
			this.attackResults = attackResults;
			this.trigger = trigger;
		}

		/// <summary>
		/// Each result gets a combat shot from CombatShotFactory, merged at an offset that grows by
		/// EachTargetDelay (default 0). With a delay of 0.2 and three results, the offsets are 0,
		/// 0.2 and 0.4. The return value is the largest merged duration, or 0 when the list is
		/// empty.
		/// </summary>
		public override float Build()
		{
			float maxTime = 0.0f;

			var delay = trigger.TryGetTriggerTiming("EachTargetDelay", 0.0f);

			float accumulatedDelay = 0.0f;
			var module = Melvezo.GameSystem.FindModule<CombatShotFactory>();
			foreach (var ret in attackResults)
			{
				var shot = module.CreateShot(ret);

				float shotDuration = Merge(shot, accumulatedDelay);
				maxTime = Mathf.Max(shotDuration, maxTime);
				accumulatedDelay += delay;
			}
			return maxTime;
		}
	}
}
