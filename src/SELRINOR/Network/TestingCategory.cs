/*
 * Sends the Testing category's calls that set, add to, reset or clear the user's progress, money,
 * experience, rankings, quests, missions, attendance, guild and shop state. Each method only
 * builds the matching Arg from its parameters and passes it with the method name to
 * RPCCategory.Call. No value is validated or clamped on the client, and no local data is written
 * here; results come back only through the caller's callbacks.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    /// <summary>
    /// The server's test calls, for the debug tools.
    /// </summary>
    public class TestingCategory : RPCCategory
    {
        /// <summary>
        /// The category string given to the base is shared by every call below, so a wrong value
        /// would send all of them to another category.
        /// </summary>
        public TestingCategory(ISilvervineConnection connection) : base(connection, "Testing")
        {
        }

        /// <summary>
        /// The stage is named by the same stageType and stageId string pair that StoryCategory
        /// sends.
        /// </summary>
        public void SetStoryProgressAsync(string stageType, string stageId, Action<Testing_SetStoryProgress.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SetStoryProgress", new Testing_SetStoryProgress.Arg(stageType, stageId), callback, errorCallback);
        }

        /// <summary>
        /// No argument is sent, and the Arg is built empty on each call.
        /// </summary>
        public void ForceResetTrialAsync(Action<Testing_ForceResetTrial.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ForceResetTrial", new Testing_ForceResetTrial.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// Each win or lose call carries no amount, so how far one call moves the record is set by
        /// the server.
        /// </summary>
        public void IncreaseRankingPVPWinAsync(Action<Testing_IncreaseRankingPVPWin.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("IncreaseRankingPVPWin", new Testing_IncreaseRankingPVPWin.Arg(), callback, errorCallback);
        }

        public void IncreaseRankingPVPLoseAsync(Action<Testing_IncreaseRankingPVPLose.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("IncreaseRankingPVPLose", new Testing_IncreaseRankingPVPLose.Arg(), callback, errorCallback);
        }

        public void ClearRankingPVPRecordAsync(Action<Testing_ClearRankingPVPRecord.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ClearRankingPVPRecord", new Testing_ClearRankingPVPRecord.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// moneyType is a string here, while UserDocument keys its Money table by MoneyType; amount
        /// is sent as given, with no sign or range check.
        /// </summary>
        public void AddMoneyAsync(string moneyType, int amount, Action<Testing_AddMoney.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddMoney", new Testing_AddMoney.Arg(moneyType, amount), callback, errorCallback);
        }

        /// <summary>
        /// Like AddMoney, the amount is passed unchanged, and consuming more than is held is left
        /// to the server.
        /// </summary>
        public void ConsumeMoneyAsync(string moneyType, int amount, Action<Testing_ConsumeMoney.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ConsumeMoney", new Testing_ConsumeMoney.Arg(moneyType, amount), callback, errorCallback);
        }

        public void AddExpAsync(int exp, Action<Testing_AddExp.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddExp", new Testing_AddExp.Arg(exp), callback, errorCallback);
        }

        /// <summary>
        /// Level and exp are sent together in one Arg, in a single call rather than two.
        /// </summary>
        public void EnforceSetLevelAndExpAsync(int level, int exp, Action<Testing_EnforceSetLevelAndExp.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("EnforceSetLevelAndExp", new Testing_EnforceSetLevelAndExp.Arg(level, exp), callback, errorCallback);
        }

        /// <summary>
        /// leaderName is a string here, while UserDocument keys its Leader table by LeaderName.
        /// </summary>
        public void AddLeaderAsync(string leaderName, Action<Testing_AddLeader.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddLeader", new Testing_AddLeader.Arg(leaderName), callback, errorCallback);
        }

        public void ClearCardGrindAsync(Action<Testing_ClearCardGrind.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ClearCardGrind", new Testing_ClearCardGrind.Arg(), callback, errorCallback);
        }

        public void ForceResetInfinityAsync(Action<Testing_ForceResetInfinity.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ForceResetInfinity", new Testing_ForceResetInfinity.Arg(), callback, errorCallback);
        }

        public void ResetEventStageAsync(Action<Testing_ResetEventStage.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ResetEventStage", new Testing_ResetEventStage.Arg(), callback, errorCallback);
        }

        public void ResetEventQuestAsync(Action<Testing_ResetEventQuest.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ResetEventQuest", new Testing_ResetEventQuest.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// The five values are positional in the Arg, so questEventName, questName, objectiveType,
        /// target and count must stay in this order.
        /// </summary>
        public void AddQuestObjectiveCountAsync(string questEventName, string questName, string objectiveType, string target, int count, Action<Testing_AddQuestObjectiveCount.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddQuestObjectiveCount", new Testing_AddQuestObjectiveCount.Arg(questEventName, questName, objectiveType, target, count), callback, errorCallback);
        }

        /// <summary>
        /// Only a mission name and a count are sent, with no objective type or target, unlike
        /// AddQuestObjectiveCount above.
        /// </summary>
        public void AddDailyMissionObjectiveCountAsync(string missionName, int count, Action<Testing_AddDailyMissionObjectiveCount.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddDailyMissionObjectiveCount", new Testing_AddDailyMissionObjectiveCount.Arg(missionName, count), callback, errorCallback);
        }

        /// <summary>
        /// Like the other reset calls, this sends an empty Arg and keeps no state, so each repeated
        /// call is passed on to Call.
        /// </summary>
        public void ResetDailyMissionAsync(Action<Testing_ResetDailyMission.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ResetDailyMission", new Testing_ResetDailyMission.Arg(), callback, errorCallback);
        }

        public void ForceReceiveDailyRewardAsync(Action<Testing_ForceReceiveDailyReward.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ForceReceiveDailyReward", new Testing_ForceReceiveDailyReward.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// isAll is a single flag sent in the Arg, and its effect is decided by the server.
        /// </summary>
        public void ResetAttendanceAsync(bool isAll, Action<Testing_ResetAttendance.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ResetAttendance", new Testing_ResetAttendance.Arg(isAll), callback, errorCallback);
        }

        /// <summary>
        /// count is sent unchanged, with no check that it is positive.
        /// </summary>
        public void AddAttendanceAsync(int count, Action<Testing_AddAttendance.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddAttendance", new Testing_AddAttendance.Arg(count), callback, errorCallback);
        }

        public void ResetRecentMatchAsync(Action<Testing_ResetRecentMatch.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ResetRecentMatch", new Testing_ResetRecentMatch.Arg(), callback, errorCallback);
        }

        public void IncreaseRankingArenaWinAsync(Action<Testing_IncreaseRankingArenaWin.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("IncreaseRankingArenaWin", new Testing_IncreaseRankingArenaWin.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// tier is sent as a string alongside its score, and neither is matched against a known
        /// list on the client.
        /// </summary>
        public void SetRankingPVPTierAsync(string tier, int tierScore, Action<Testing_SetRankingPVPTier.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SetRankingPVPTier", new Testing_SetRankingPVPTier.Arg(tier, tierScore), callback, errorCallback);
        }

        /// <summary>
        /// score is sent as given, and any range is enforced by the server.
        /// </summary>
        public void SetChallengeScoreAsync(int score, Action<Testing_SetChallengeScore.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SetChallengeScore", new Testing_SetChallengeScore.Arg(score), callback, errorCallback);
        }

        /// <summary>
        /// The count is only sent; the challenge data held in UserDocument is not touched by this
        /// class.
        /// </summary>
        public void SetChallengeDailyWinCountAsync(int count, Action<Testing_SetChallengeDailyWinCount.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SetChallengeDailyWinCount", new Testing_SetChallengeDailyWinCount.Arg(count), callback, errorCallback);
        }

        /// <summary>
        /// As with EnforceSetLevelAndExp, the guild's level and exp go together in one Arg.
        /// </summary>
        public void EnforceSetGuildLevelAndExpAsync(int level, int exp, Action<Testing_EnforceSetGuildLevelAndExp.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("EnforceSetGuildLevelAndExp", new Testing_EnforceSetGuildLevelAndExp.Arg(level, exp), callback, errorCallback);
        }

        public void AddGuildExpAsync(int exp, Action<Testing_AddGuildExp.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AddGuildExp", new Testing_AddGuildExp.Arg(exp), callback, errorCallback);
        }

        /// <summary>
        /// count is sent unchanged in the Arg, and nothing here limits it.
        /// </summary>
        public void ForceDummyUserJoinGuildAsync(int count, Action<Testing_ForceDummyUserJoinGuild.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ForceDummyUserJoinGuild", new Testing_ForceDummyUserJoinGuild.Arg(count), callback, errorCallback);
        }

        public void SetDailyCardDonationCountAsync(int count, Action<Testing_SetDailyCardDonationCount.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SetDailyCardDonationCount", new Testing_SetDailyCardDonationCount.Arg(count), callback, errorCallback);
        }

        public void ForceRemoveCardRequestAsync(Action<Testing_ForceRemoveCardRequest.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ForceRemoveCardRequest", new Testing_ForceRemoveCardRequest.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// Takes no shop name, unlike ShopCategory.RefreshAsync, so the call names no particular
        /// shop.
        /// </summary>
        public void ForceRefreshShopAsync(Action<Testing_ForceRefreshShop.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ForceRefreshShop", new Testing_ForceRefreshShop.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// The item name is sent as given, so an unknown name is not caught on the client.
        /// </summary>
        public void ClearShopPurchaseRecordAsync(string shopItemName, Action<Testing_ClearShopPurchaseRecord.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ClearShopPurchaseRecord", new Testing_ClearShopPurchaseRecord.Arg(shopItemName), callback, errorCallback);
        }
    }
}
