using System;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class ChallengeCategory : RPCCategory
    {
        public ChallengeCategory(ISilvervineConnection connection) : base(connection, "Challenge")
        {
        }

        public void FinishDuelAsync(ChallengeType challengeType, PVPResult result, DuelFinishRecord finishRecord, Action<Challenge_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("FinishDuel", new Challenge_FinishDuel.Arg(challengeType, result, finishRecord), callback, errorCallback);
        }
    }
}
