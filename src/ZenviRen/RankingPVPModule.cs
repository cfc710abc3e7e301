using System;
using ZenviRen.Protocol;
using SELRINOR.Network;

namespace ZenviRen
{
    /// <summary>
    /// A ranked match against another player, or the ranking arena's at the last tier (as the
    /// record stood when the duel was made). The room settles the result itself; the finish is
    /// reported to the mode and brings back the user's data.
    /// </summary>
    class RankingPVPModule : PvpModule
    {
        readonly bool isRankingArena = Melvezo.GameSystem.FindModule<RankingArenaModule>().IsLastTier();

        public override void Finish(PVPResult result, Action success, Action failed)
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            Action<LogicError> error = e =>
            {
                failed();
                Melvezo.Trace.Error("FinishDuelAsync is Failed:" + e.msg);
            };
            if (isRankingArena)
                rpc.RankingArena.FinishDuelAsync(Duel.CreateFinishRecord(), ret => success(), error);
            else
                rpc.RankingPVP.FinishDuelAsync(Duel.CreateFinishRecord(), ret => success(), error);
        }
    }
}
