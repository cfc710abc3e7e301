/*
 * Message carrying the attacker's slot, the presentation data and the whole defender target data.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ClawCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public CombatTargetData Defender;
    }
}
