/*
 * Declares a trigger shot that passes null to TriggerShotBase and adds nothing of its own.
 */
namespace ZenviRen.DuelScene
{
	using System.Collections.Generic;
	using ZenviRen.Presentation;
	using EvtaRel.Duel;
	using EvtaRel.Duel.Execution;

	internal class HelaLeaderSkillShot : TriggerShotBase
	{
		public HelaLeaderSkillShot(Duel duel, List<IExecution> executions) : base(null)
		{
		}
	}
}
