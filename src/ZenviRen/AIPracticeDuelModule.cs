using System;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// The AI practice duel: a scenario duel played against the AI on the client. The server
    /// knows of it only from its start (Story.StartAIPractice); its end has nothing to record.
    /// </summary>
    class AIPracticeDuelModule : ScenarioDuelModule
    {
        public override void Finish(PVPResult result, Action success, Action failed)
        {
            success();
        }
    }
}
