using System;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// A ranked match that the room set against an AI opponent, whom the AI module plays here. The room settles the result itself, so nothing more is sent at the end.
    /// </summary>
    class RankingPVEModule : PvpModule
    {
        public override void Finish(PVPResult result, Action success, Action failed)
        {
            success();
        }
    }
}
