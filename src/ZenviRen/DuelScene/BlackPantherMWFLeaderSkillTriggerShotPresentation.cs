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

	/// <summary>
	/// Same payload as the message above, as a separate type.
	/// </summary>
	public class BlackPantherMWFLeaderSkillTriggerMessage : PresentationMessageBase
	{
		public TriggerPresentationData Trigger;
	}
}
