/*
 * Holds daily-mission state and the actions the controller calls. On login, static definitions are
 * loaded from bundled encoded JSON and merged with the user's server rows into Missions, with
 * progress capped and a disabled flag computed. ShowMenu, GetCompletedMissions and the reward flow
 * reload progress before reading, while GetCurrentMissions reads the last loaded state. Claiming a
 * reward goes through the RPC module; on success the popup is refreshed in place. A login must
 * have happened first, since Datas and Missions are created only there.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using Melvezo;
using IxmeZa;
using ZenviRen.UI.Modal;
using SELRINOR.Network;
using Newtonsoft.Json;
using static ZenviRen.ReddotMessage;

namespace ZenviRen.DailyMission
{
    class DailyMissionMainModule : Melvezo.Module
    {
        [Melvezo.Injection]
        ServerDataModule serverData;

        /// <summary>
        /// Static mission definitions keyed by mission name, reloaded on each login message.
        /// </summary>
        Dictionary<string, DailyMissionData> Datas;

        /// <summary>
        /// Per-user view rebuilt by LoadUserProgress; only names present both in the server rows
        /// and in Datas appear.
        /// </summary>
        public Dictionary<string, DailyMissionItem> Missions { get; private set; }

        [Melvezo.Handler]
        void OnHandle(LoginModule.LoginSuccessMessage msg)
        {
            Datas = BundleResources.LoadEncodedJson<Dictionary<string, DailyMissionData>>("Data/DailyMissionData");
            Missions = new Dictionary<string, DailyMissionItem>();
            LoadUserProgress();
        }

        void LoadUserProgress()
        {
            // Clears first so every call rebuilds from the current server rows instead of adding
            // to stale entries.
            Missions.Clear();
            int userLevel = serverData.User.LevelAndExp.TryRead().level;
            var userMissions = serverData.User.DailyMission.ReadAll();
            foreach (DailyMissionRow row in userMissions)
            {
                // Server rows naming a mission that has no definition are skipped.
                if (Datas.TryGetValue(row.missionName, out DailyMissionData dailyMissionData))
                {
                    // Progress is capped at the objective, e.g. progress 7 with ObjectiveCount 5
                    // gives CurrentCount 5; any reward time marks the mission done.
                    DailyMissionItem dailyMission = new DailyMissionItem(dailyMissionData)
                    {
                        CurrentCount = Math.Min(row.progress, dailyMissionData.ObjectiveCount),
                        IsDone = row.rewardedTime != null
                    };

                    CheckDisable(dailyMission, userLevel);
                    Missions.Add(row.missionName, dailyMission);
                }
            }
        }

        /// <summary>
        /// Resets IsDisable, then sets it on the first rule that fails and returns: feature
        /// switched off or hidden, a unique mission already rewarded, level below MinLevel, or the
        /// target arena being unavailable.
        /// </summary>
        void CheckDisable(DailyMissionItem dailyMission, int userLevel)
        {
            dailyMission.IsDisable = false;
            FeatureOption featureOption = FeatureMatrix.Get(dailyMission.Data.Feature);
            if (featureOption == FeatureOption.Disable || featureOption == FeatureOption.Hide)
            {
                dailyMission.IsDisable = true;
                return;
            }

            if (dailyMission.Data.IsUnique == true && dailyMission.IsDone == true)
            {
                dailyMission.IsDisable = true;
                return;
            }

            if (userLevel < dailyMission.Data.MinLevel)
            {
                dailyMission.IsDisable = true;
                return;
            }

            var moveToState = dailyMission.Data.MoveTo;
            if (moveToState == MVStateModule.State.ArenaPreparation)
            {
                var challengeModule = GameSystem.FindModule<ChallengeModule>();
                if (challengeModule.Schedule == null || challengeModule.IsAvailableArena() == false)
                {
                    dailyMission.IsDisable = true;
                }
            }
            else if (moveToState == MVStateModule.State.RankStandby)
            {
                var rankingArenaModule = GameSystem.FindModule<RankingArenaModule>();
                // For the ranked arena only a last-tier player is affected; for them the mission
                // is disabled when no season is running.
                if (rankingArenaModule.IsLastTier() == true)
                {
                    dailyMission.IsDisable = !rankingArenaModule.IsRunningSeason(false);
                }
            }
        }

        public void MoveToObjective(string name)
        {
            // The indexer throws KeyNotFoundException for a name not in Missions.
            var missionItem = Missions[name];
            MoveToHelper.MoveToScene(missionItem.Data.MoveTo);
            CloseMenu();
        }
        public void ShowMenu(bool isRefresh)
        {
            LoadUserProgress();

            new DailyMissionPopup.Show() { DailyMissions = Missions, IsRefresh = isRefresh }.Dispatch();
        }
        public void CloseMenu()
        {
            new DailyMissionPopup.Hide().Dispatch();
        }
        public void ShowRewards(string name)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // On success the rewards filed under the mission key are popped and shown, the
            // indicator is cleared when nothing else is completed, and the open popup is
            // refreshed; on failure only an error is traced.
            rpc.DailyMission.CompleteAsync(name, result =>
            {
                MailModule mailModule = GameSystem.FindModule<MailModule>();
                var rewardKey = "DAILYMISSION_REWARD";
                var rewards = mailModule.PopRewards(rewardKey);

                new ModalModule.OpenMailRewardCall() { RewardKey = rewardKey, RewardDataList = rewards }.Dispatch();

                // GetCompletedMissions reloads progress, so the mission just rewarded is no longer
                // counted.
                if (GetCompletedMissions().Any() == false)
                {
                    new UpdateIndicatorMessage() { Type = IndicatorData.DailyMission, IsIndicate = false }.Dispatch();
                }

                new AlertGoalModule.DeleteKeyCall() { Name = name }.Dispatch();

                ShowMenu(true);
            }, (result) => { Trace.Error("Fail Get Reward" + result.msg); }
            );
        }

        public List<DailyMissionItem> GetCompletedMissions()
        {
            LoadUserProgress();
            // Completed means enabled and IsCompleted true; this list decides whether the
            // indicator stays on.
            return Missions.Values.Where(item => item.IsDisable == false && item.IsCompleted()).ToList();
        }

        public List<DailyMissionItem> GetCurrentMissions(MVStateModule.State state)
        {
            // Enabled, not yet cleared missions that lead to the given state; no reload happens
            // here.
            return Missions.Values.Where(item => item.Data.MoveTo == state && item.IsDisable == false && item.IsCleared() == false).ToList();
        }
    }
}
