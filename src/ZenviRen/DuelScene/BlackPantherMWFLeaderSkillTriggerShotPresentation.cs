/*
 * Two trigger messages: one carries a source and a target leader, the other a source slot, a first
 * target slot and the full list of target slots.
 */
namespace ZenviRen.DuelScene
{
	using EvtaRel;
	using ZenviRen.Presentation;
	using ZenviRen.Data;

	public class NightmareSetLeaderHpHalfTriggerMessage : PresentationMessageBase
	{
		public TriggerPresentationData Trigger;
		public Leader From;
		public Leader Target;
	}

	public class BlackPantherMWFLeaderSkillTriggerMessage : PresentationMessageBase
	{
		public Slot From;
		public Slot FirstTarget;
		public System.Collections.Generic.List<Slot> Targets;
		public TriggerPresentationData Trigger;
	}
}
