/*
 * Message carrying the attacker's slot, the presentation data, the defender target data and the
 * PlayerNo handed to the Doctor Octopus shot.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

/// <summary>
/// [닥터 옥토퍼스]
/// </summary>
namespace ZenviRen.DuelScene
{
    public class DoctorOctopusCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public CombatTargetData Defender;
        public PlayerNo MyPlayerNo;
    }
}
