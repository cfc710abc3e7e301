/*
 * Message carrying trigger data, a SetPlayerResourceCount execution and the MyLeader leader.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using ZenviRen.Presentation;
	using EvtaRel;
	using EvtaRel.Duel.Execution;

	public class SpiderManLeaderSkillTriggerMessage : PresentationMessageBase
	{
		public TriggerPresentationData Trigger;
		public SetPlayerResourceCount SetResource;
		public Leader MyLeader;
	}
}
