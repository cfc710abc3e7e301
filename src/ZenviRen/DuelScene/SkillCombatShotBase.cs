/*
 * Base for skill attacks that hit at time zero. Build merges a default leader-hit shot and a
 * battleline hit message at that time, sets the hit and return-end marks, then defers to
 * CombatShotBase.Build.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using ZenviRen.Presentation;
	using EvtaRel.Duel.Execution;

	public abstract class SkillCombatShotBase : CombatShotBase
	{
		protected SkillCombatShotBase(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
		{
		}

		public override float Build()
		{
			if (this.UseStartBlink)
				CreateStartBlinkMessage();

			float hitTiming = GetHitTiming();
			
			Merge(new DefaultLeaderHitCombatShot(this.Defender, this.IsFinalAttack), hitTiming);
			
			// 일단 리더 출력이 후킹으로 날라오는지 구분하기 어려우니 직접 전투리더 타격 시키자.
			this.messages.Add(hitTiming, new BattlelineAttackHitMessage { IsFinalAttack = this.IsFinalAttack });

			OnHitStart = hitTiming;
			// The return end is the full configured duration of the skill data.
			OnReturnEnd = Data.Duration;
			
			return base.Build();
		}

		public override float GetHitTiming()
		{
			return 0;
		}
	}
}
