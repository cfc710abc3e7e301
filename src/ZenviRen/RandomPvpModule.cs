using System;
using ZenviRen.Protocol;
using SELRINOR.Network;

namespace ZenviRen
{
    /// <summary>
    /// A random match against another player. The room settles the result itself; the finish is
    /// reported and brings back the user's data.
    /// </summary>
    class RandomPvpModule : PvpModule
    {
        public override void Finish(PVPResult result, Action success, Action failed)
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.InstantPVP.FinishDuelAsync(Duel.CreateFinishRecord(), ret => success(), e =>
            {
                failed();
                Melvezo.Trace.Error("FinishDuelAsync is Failed:" + e.msg);
            });
        }
    }
}
