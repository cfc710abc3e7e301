/*
 * Trigger message that adds one Leader, TargetLeader, to the base members.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SquirrelGirlSummonSquirrelsTriggerMessage : TriggerPresentationMessageBase
    {
        public Leader TargetLeader;
    }
}
