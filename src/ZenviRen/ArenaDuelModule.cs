/*
 * Runs the arena variant of a server-backed duel: starting only queues the opening action, and
 * finishing reports the client's result to the server as an advanced challenge.
 */
using System;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using ZenviRen.Protocol;
using UnityEngine;
using SELRINOR.Network;

namespace ZenviRen
{
    class ArenaDuelModule : ServerPveModule
    {
        #region Override Functions

        public override void StartDuel()
        {
            AddStartDuelAction();
        }

        #endregion

        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
            RPCModule rpcModule = GameSystem.FindModule<RPCModule>();

            // The server call carries the client-side result and the duel's finish record; on
            // success the reply is ignored, and on failure its message is logged before failed is
            // called.
            rpcModule.Challenge.FinishDuelAsync(ChallengeType.Advanced, clientResult, Duel.CreateFinishRecord()
                , result =>
                    {
                        success();
                    },
                    result =>
                    {
                        Trace.Error("FinishDuelAsync is Failed:" + result.msg);
                        failed();
                    });
        }
    }
}
