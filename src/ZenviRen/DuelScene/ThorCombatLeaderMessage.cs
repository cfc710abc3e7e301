/*
 * Message carrying the attacker's slot, the presentation data and the defender's target data.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;


/// <summary>
/// [둠스데이 - 토르]
/// </summary>
namespace ZenviRen.DuelScene
{
    public class ThorCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public CombatTargetData Defender;
    }
}
