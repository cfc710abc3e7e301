namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;

	/// <summary>
	/// Carries no fields; only the type itself is sent.
	/// </summary>
	public class SurturLeaderSkillMessage : TriggerPresentationMessageBase
	{
	}
}
