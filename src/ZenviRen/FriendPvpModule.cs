using System;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// A match against a friend. The room settles the result itself, so nothing more is sent at the end.
    /// </summary>
    class FriendPvpModule : PvpModule
    {
        public override void Finish(PVPResult result, Action success, Action failed)
        {
            success();
        }
    }
}
