/*
 * Ends a lab arena duel by sending the duel's finish record to the server and passing the outcome
 * to the success or failed callback.
 */
using System;
using ZenviRen.Protocol;
using EvtaRel.Duel;
using SELRINOR.Network;

namespace ZenviRen
{
    class LabArenaPVPModule : PvpModule
    {
        public LabArenaPVPModule() 
        {
        }
        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
			var rpc = Melvezo.GameSystem.FindModule<RPCModule>();

            // clientResult is not used; on failure, failed runs before the message is logged.
            rpc.LabArena.FinishDuelAsync(Duel.CreateFinishRecord(),
				(result) =>
                {
                    success();
                },
				(result) =>
                {
                    failed();
                    Melvezo.Trace.Error("FinishDuelAsync is Failed:" + result.msg);
                }
            );
        }
    }
}
