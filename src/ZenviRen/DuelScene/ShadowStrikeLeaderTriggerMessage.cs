/*
 * Non-trigger presentation message that carries trigger data, a list of leader targets and an
 * IsFromMyPlayer flag defaulting to false.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class ShadowStrikeLeaderTriggerMessage : PresentationMessageBase
    {
       public TriggerPresentationData Trigger;
       public bool IsFromMyPlayer = false;
       public System.Collections.Generic.List<Leader> LeaderTargets;
    }
}
