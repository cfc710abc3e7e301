/*
 * Message carrying the attacker's slot and the presentation data, queued by the Carnage shot.
 */
namespace ZenviRen.DuelScene
{
    public class CarnageCombatMessage : Presentation.PresentationMessageBase
    {
        public Slot From;
        public Data.CombatPresentationData Data;
    }
}
