/*
 * Forwards the Challenge calls to the inherited Call. Each passes its call name, an Arg built from
 * its parameters in order, and both callbacks unchanged.
 */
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

        /// <summary>
        /// FinishDuel sends the challenge type, the duel's result and its finish record together in
        /// one Arg.
        /// </summary>
        public void FinishDuelAsync(ChallengeType challengeType, PVPResult result, DuelFinishRecord finishRecord, Action<Challenge_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("FinishDuel", new Challenge_FinishDuel.Arg(challengeType, result, finishRecord), callback, errorCallback);
        }

        /// <summary>
        /// ReadSeasonInfo is scoped by challenge type. ReadRewardInfo and ReadSeasonRecord take no
        /// input, and ReadRanking takes a season key string.
        /// </summary>
        public void ReadSeasonInfoAsync(ChallengeType challengeType, Action<Challenge_ReadSeasonInfo.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadSeasonInfo", new Challenge_ReadSeasonInfo.Arg(challengeType), callback, errorCallback);
        }

        public void ReadRewardInfoAsync(Action<Challenge_ReadRewardInfo.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadRewardInfo", new Challenge_ReadRewardInfo.Arg(), callback, errorCallback);
        }

        public void ReadRankingAsync(string seasonKey, Action<Challenge_ReadRanking.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadRanking", new Challenge_ReadRanking.Arg(seasonKey), callback, errorCallback);
        }

        public void ReadSeasonRecordAsync(Action<Challenge_ReadSeasonRecord.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadSeasonRecord", new Challenge_ReadSeasonRecord.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// StartDuel pairs a challenge type with the index of the deck to play, and the index is
        /// not range-checked here.
        /// </summary>
        public void StartDuelAsync(ChallengeType challengeType, int deckIndex, Action<Challenge_StartDuel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("StartDuel", new Challenge_StartDuel.Arg(challengeType, deckIndex), callback, errorCallback);
        }

        /// <summary>
        /// ReceiveReward takes no input, so its Arg is empty.
        /// </summary>
        public void ReceiveRewardAsync(Action<Challenge_ReceiveReward.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReceiveReward", new Challenge_ReceiveReward.Arg(), callback, errorCallback);
        }
    }
}
