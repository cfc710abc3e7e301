/*
 * Message carrying trigger presentation data, a leader and a list of target slots.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;
	using ZenviRen.Data;

	public class ThorLeaderSkillTriggerMessage : PresentationMessageBase
	{
		public TriggerPresentationData Trigger;
		public Leader Leader;
		public System.Collections.Generic.List<Slot> Targets;
	}
}
