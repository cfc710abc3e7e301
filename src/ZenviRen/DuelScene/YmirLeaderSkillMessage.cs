/*
 * Trigger message carrying a single condition ID.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;

	public class YmirLeaderSkillMessage : TriggerPresentationMessageBase
	{
		public int ConditionID;
	}
}
