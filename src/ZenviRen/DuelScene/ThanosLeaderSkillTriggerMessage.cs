/*
 * Message carrying trigger presentation data, a leader and a list of target slots.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using ZenviRen.Presentation;

	public class ThanosLeaderSkillTriggerMessage : PresentationMessageBase
	{
		public TriggerPresentationData Trigger;
		public Leader Leader;
		public System.Collections.Generic.List<Slot> Targets;
	}
}
