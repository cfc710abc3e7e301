/*
 * Message carrying trigger presentation data and a LeaderSkillResource to set.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using ZenviRen.Presentation;

	public class IronManLeaderSkillTriggerMessage : PresentationMessageBase
	{
		public TriggerPresentationData Trigger;
		public LeaderSkillResource SetResource;
	}
}
