/*
 * Trigger message listing the slots hit by the effect.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;

	public class SurturLeaderSkillMessage : TriggerPresentationMessageBase
	{
		public System.Collections.Generic.List<Slot> HitTarget;
	}
}
