using System;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// The AI practice duel: a scenario duel played against the AI on the client. The server
    /// knows of it from its start (Story.StartAIPractice) to its end (Story.FinishAIPractice).
    /// </summary>
    class AIPracticeDuelModule : ScenarioDuelModule
    {
        public override void Finish(PVPResult result, Action success, Action failed)
        {
            GameSystem.FindModule<RPCModule>().Story.FinishAIPracticeAsync(ret => success(), error =>
            {
                Trace.Error("Story.FinishAIPracticeAsync is Failed:" + error.msg);
                failed();
            });
        }
    }
}
