using System;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// A ranked match against another player. The room settles the result itself, so nothing more is sent at the end.
    /// </summary>
    class RankingPVPModule : PvpModule
    {
        public override void Finish(PVPResult result, Action success, Action failed)
        {
            success();
        }
    }
}
