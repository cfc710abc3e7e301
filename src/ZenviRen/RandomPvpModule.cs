using System;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// A random match against another player. The room settles the result itself, so nothing more is sent at the end.
    /// </summary>
    class RandomPvpModule : PvpModule
    {
        public override void Finish(PVPResult result, Action success, Action failed)
        {
            success();
        }
    }
}
