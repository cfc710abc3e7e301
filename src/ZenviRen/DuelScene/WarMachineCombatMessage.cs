/*
 * Message carrying the attacker's slot, the target leader, the presentation data and a callback
 * field, which WarMachineCombatLeader leaves unset.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

/// <summary>
/// [워머신]
/// </summary>
namespace ZenviRen.DuelScene
{
    public class WarMachineCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Target;
        public CombatPresentationData Data;
        public System.Action ProcessAfterComplete;
    }
}
