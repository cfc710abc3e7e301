/*
 * Message carrying trigger presentation data, a leader and the list of slots it targets.
 */
namespace ZenviRen.DuelScene
{
	using EvtaRel;
	using ZenviRen.Presentation;
	using ZenviRen.Data;
	public class BlackPantherLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
        public Leader Leader;
        public System.Collections.Generic.List<Slot> Targets;
    }

}
