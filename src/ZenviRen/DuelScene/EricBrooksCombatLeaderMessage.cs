/*
 * Message carrying the attacker's slot, the targeted leader and the presentation data.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

/// <summary>
/// [닥터둠 - 에릭 브룩스]
/// </summary>
namespace ZenviRen.DuelScene
{
    public class EricBrooksCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader TargetLeader;
        public CombatPresentationData Data;
    }
}
