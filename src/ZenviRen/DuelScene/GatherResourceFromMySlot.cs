/*
 * Trigger message holding a SetPlayerResourceCount, the type that FireResourceToBoard unpacks into
 * its message.
 */
using EvtaRel.Duel.Execution;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class GatherResourceFromMySlot : TriggerPresentationMessageBase
    {
        public SetPlayerResourceCount SetPlayerResourceCount;
    }
}
