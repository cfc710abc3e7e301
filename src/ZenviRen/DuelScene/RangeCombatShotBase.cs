/*
 * Times a ranged attack. The constructor derives fire, hit and return-end marks from the
 * RangeAttack data and the projectile length. AttackStartTime shifts all three marks, and Build
 * emits the attack, projectile and hit messages along the same timeline.
 */
namespace ZenviRen.DuelScene
{
	using Melvezo;
	using ZenviRen.Data;
	using UnityEngine;

	public class RangeCombatShotBase : CombatShotBase
	{
		private float attackStartTime;
		protected RangeAttack Range;

		protected float OnFireStart;
		private float projectileDuration;

		public RangeCombatShotBase(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
		{
			this.Range = data.RangeAttackData;

			projectileDuration = GetProjectileDuration();

			// Example: backstep 0.5, FireTiming.OnEnd, fire action 0.2, projectile 0.4, return 0.3
			// and wait 0.1 give hit 1.1, return end 1.5 and fire 0.7.
			this.OnHitStart = Range.Backstep.BackstepDuration + this.GetBeforeFireProjectileDelay() + projectileDuration;
			this.OnReturnEnd = this.OnHitStart + Range.Return.ReturnDuration + Range.Return.ReturnWaitDuration;
			this.OnFireStart = Range.Backstep.BackstepDuration;
			if (Range.Advance.FireTiming == FireTiming.OnEnd)
				this.OnFireStart += Range.Advance.FireActionDuration;
		}

		protected float AttackStartTime
		{
			get { return this.attackStartTime; }

			// Each set adds the value to the three marks rather than replacing an earlier offset,
			// so setting it twice shifts them twice.
			set
			{
				this.attackStartTime = value;
				this.OnHitStart += this.attackStartTime;
				this.OnReturnEnd += this.attackStartTime;
				this.OnFireStart += this.attackStartTime;
			}
		}

		//이 곳에서 Range에 대한 코드 작성
		public override float Build()
		{
			if (this.UseStartBlink)
				CreateStartBlinkMessage();

			duration += AttackStartTime;
			CreateRangeAttackMessage(duration);
			duration += Range.Backstep.BackstepDuration;
			duration += GetBeforeFireProjectileDelay();
			CreateProjectileMessage(duration);
			// With OnStart the fire action runs after the projectile message; with OnEnd it
			// already ran before it.
			duration += GetAfterFireProjectileDelay();
			CreateHitMessage(GetHitTiming());

			//리턴 기간동안 대기
			float moveTime = Range.Return.ReturnDuration + Range.Return.ReturnWaitDuration;
			// The tail waits for the longer of the return and the projectile flight, so neither is
			// cut short.
			duration += Mathf.Max(moveTime, projectileDuration);

			return duration;
		}

		private float GetProjectileDuration()
		{
			ProjectileType type = this.Data.ProjectileData.ProjectileType;
			var projectileData = this.Data.ProjectileData.CurrentProjectileData;
			float projectileDuration = projectileData.Duration;
			
			// A beam lasts only its Func1Ratio share of the configured projectile duration.
			if (type == ProjectileType.Beam)
				projectileDuration *= projectileData.FloatData.GetOrDefault("Func1Ratio");

			return projectileDuration;
		}
		
		private float GetBeforeFireProjectileDelay()
		{
			switch (Range.Advance.FireTiming)
			{
				case FireTiming.OnEnd:
					return Range.Advance.FireActionDuration;
					
				default:
					return 0f;
			}
		}
		
		private float GetAfterFireProjectileDelay()
		{
			switch (Range.Advance.FireTiming)
			{
				case FireTiming.OnStart:
					return Range.Advance.FireActionDuration;

				default:
					return 0f;
			}
		}
	}
}
