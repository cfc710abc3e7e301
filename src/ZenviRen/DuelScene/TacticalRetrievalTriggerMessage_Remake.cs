/*
 * Trigger message with one SetPlayerResourceCount field besides the inherited trigger data.
 */
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class TacticalRetrievalTriggerMessage_Remake : TriggerPresentationMessageBase
    {
        public SetPlayerResourceCount SetPlayerResourceCount;
    }
}
