/*
 * Message carrying the attacker's slot, the defending leader and the presentation data.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

/// <summary>
/// [일렉트로]
/// </summary>
namespace ZenviRen.DuelScene
{
    public class ElectroCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public CombatPresentationData Data;
    }
}
