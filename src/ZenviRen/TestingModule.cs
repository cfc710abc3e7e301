using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Data;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// The debug tools' changes to the user's data, made through the server's test calls.
    /// </summary>
    public class TestingModule : Module
    {
        /// <summary>
        /// A store product asked for by the debug tools, bypassing the store. Nothing takes it:
        /// store products are given only for a store receipt the server has checked.
        /// </summary>
        public class InAppPurchase : MessageBase
        {
            public string productId;
        }

        [Injection]
        RPCModule rpc;

        /// <summary>
        /// The user's gold.
        /// </summary>
        public int Gold
        {
            get
            {
                var query = new MoneyModule.GetMoneyQuery(MoneyType.Gold.RawValue);
                return query.Query() ? query.Money : 0;
            }
        }

        /// <summary>
        /// Gives count of each card, in name order; onAdded runs once they are the user's.
        /// </summary>
        public void AddSortedCards(List<string> cardNames, int count = 1, Action onAdded = null)
        {
            var sorted = cardNames.OrderBy(name => name, StringComparer.Ordinal).Select(EnumImpl<CardName>.FromRawValue).ToList();
            rpc.TestingCard.AddManyAsync(sorted, count,
                result => onAdded?.Invoke(),
                error => Trace.Error("TestingCard.AddMany is Failed: " + error.msg));
        }

        /// <summary>
        /// Counts every stage of the type up to stageId as cleared.
        /// </summary>
        public void SetStoryProgress(string stageType, int stageId)
        {
            rpc.Testing.SetStoryProgressAsync(stageType, stageId.ToString(),
                result => { },
                error => Trace.Error("Testing.SetStoryProgress is Failed: " + error.msg));
        }

        public void AddMoney(string moneyType, int amount)
        {
            rpc.Testing.AddMoneyAsync(moneyType, amount, result => { }, Failed("AddMoney"));
        }

        public void ConsumeMoney(string moneyType, int amount)
        {
            rpc.Testing.ConsumeMoneyAsync(moneyType, amount, result => { }, Failed("ConsumeMoney"));
        }

        public void AddUserExp(int exp)
        {
            rpc.Testing.AddExpAsync(exp, result => { }, Failed("AddExp"));
        }

        /// <summary>
        /// The user is at the level with no exp in it.
        /// </summary>
        public void SetUserLevel(int level)
        {
            rpc.Testing.EnforceSetLevelAndExpAsync(level, 0, result => { }, Failed("EnforceSetLevelAndExp"));
        }

        /// <summary>
        /// Gives every leader whose card is completed.
        /// </summary>
        public void AddCompletedLeader()
        {
            var leaders = DB.CardDataRepository.GetAllCard()
                .Where(card => card.cardType == CardType.LeaderCard && card.progress == Progress.Completed);
            foreach (var leader in leaders)
            {
                rpc.Testing.AddLeaderAsync(leader.name, result => { }, Failed("AddLeader"));
            }
        }

        public void ClearCardGrind()
        {
            rpc.Testing.ClearCardGrindAsync(result => { }, Failed("ClearCardGrind"));
        }

        public void SetCardLevel(string cardName, int level)
        {
            rpc.TestingCard.SetLevelAsync(EnumImpl<CardName>.FromRawValue(cardName), level,
                result => { },
                error => Trace.Error("TestingCard.SetLevel is Failed: " + error.msg));
        }

        /// <summary>
        /// The trial begins a new period.
        /// </summary>
        public void ForceResetOperation()
        {
            rpc.Testing.ForceResetTrialAsync(result => { }, Failed("ForceResetTrial"));
        }

        public void ResetEventMode()
        {
            rpc.Testing.ResetEventStageAsync(result => { }, Failed("ResetEventStage"));
        }

        public void ForceResetInfinity()
        {
            rpc.Testing.ForceResetInfinityAsync(result => { }, Failed("ForceResetInfinity"));
        }

        public void ResetEventQuest()
        {
            rpc.Testing.ResetEventQuestAsync(result => { }, Failed("ResetEventQuest"));
        }

        /// <summary>
        /// Counts count more of one goal of an event quest; onAdded runs once the count is in.
        /// </summary>
        public void AddQuestObjectiveCount(string questEventName, string questName, ObjectiveType objectiveType, string target, int count, Action onAdded = null)
        {
            rpc.Testing.AddQuestObjectiveCountAsync(questEventName, questName, objectiveType.ToString(), target, count,
                result => onAdded?.Invoke(), Failed("AddQuestObjectiveCount"));
        }

        /// <summary>
        /// Counts count more of today's mission; onAdded runs once the count is in.
        /// </summary>
        public void AddDailyMissionObjectiveCount(string missionName, int count, Action onAdded = null)
        {
            rpc.Testing.AddDailyMissionObjectiveCountAsync(missionName, count,
                result => onAdded?.Invoke(), Failed("AddDailyMissionObjectiveCount"));
        }

        public void ResetDailyMission()
        {
            rpc.Testing.ResetDailyMissionAsync(result => { }, Failed("ResetDailyMission"));
        }

        public void ReceiveDailyReward()
        {
            rpc.Testing.ForceReceiveDailyRewardAsync(result => { }, Failed("ForceReceiveDailyReward"));
        }

        /// <summary>
        /// All of the attendance, or only today's, starts over.
        /// </summary>
        public void ResetAttendance(bool isAll = false)
        {
            rpc.Testing.ResetAttendanceAsync(isAll, result => { }, Failed("ResetAttendance"));
        }

        public void AddAttendance(int count)
        {
            rpc.Testing.AddAttendanceAsync(count, result => { }, Failed("AddAttendance"));
        }

        public void IncreaseRankingArenaWin()
        {
            rpc.Testing.IncreaseRankingArenaWinAsync(result => { }, Failed("IncreaseRankingArenaWin"));
        }

        public void ResetRecentArenaMatch()
        {
            rpc.Testing.ResetRecentMatchAsync(result => { }, Failed("ResetRecentMatch"));
        }

        /// <summary>
        /// The ranked PVP tier, with star trophies in it.
        /// </summary>
        public void SetRankingPVPTier(string tier, int star)
        {
            rpc.Testing.SetRankingPVPTierAsync(tier, star, result => { }, Failed("SetRankingPVPTier"));
        }

        public void SetChallengeScore(int score)
        {
            rpc.Testing.SetChallengeScoreAsync(score, result => { }, Failed("SetChallengeScore"));
        }

        public void SetChallengeDailyWinCount(int count)
        {
            rpc.Testing.SetChallengeDailyWinCountAsync(count, result => { }, Failed("SetChallengeDailyWinCount"));
        }

        /// <summary>
        /// The user's guild is at the level with no exp in it.
        /// </summary>
        public void SetGuildLevel(int level)
        {
            rpc.Testing.EnforceSetGuildLevelAndExpAsync(level, 0, result => { }, Failed("EnforceSetGuildLevelAndExp"));
        }

        public void AddGuildExp(int exp)
        {
            rpc.Testing.AddGuildExpAsync(exp, result => { }, Failed("AddGuildExp"));
        }

        public void JoinDummyUserToGuild(int count)
        {
            rpc.Testing.ForceDummyUserJoinGuildAsync(count, result => { }, Failed("ForceDummyUserJoinGuild"));
        }

        public void SetDailyCardDonationCount(int count)
        {
            rpc.Testing.SetDailyCardDonationCountAsync(count, result => { }, Failed("SetDailyCardDonationCount"));
        }

        public void RemoveGuildCardRequest()
        {
            rpc.Testing.ForceRemoveCardRequestAsync(result => { }, Failed("ForceRemoveCardRequest"));
        }

        public void ForceRefreshShop()
        {
            rpc.Testing.ForceRefreshShopAsync(result => { }, Failed("ForceRefreshShop"));
        }

        public void ClearShopPurchaseRecord(string shopItemName)
        {
            rpc.Testing.ClearShopPurchaseRecordAsync(shopItemName, result => { }, Failed("ClearShopPurchaseRecord"));
        }

        private static Action<LogicError> Failed(string method)
        {
            return error => Trace.Error("Testing." + method + " is Failed: " + error.msg);
        }
    }
}
