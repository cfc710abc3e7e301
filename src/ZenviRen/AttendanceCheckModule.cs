/*
 * Drives daily attendance. After login it builds the weekly and monthly reward state from server
 * data and the reward sheets, then sends the attend RPC, sending it again each time the clock
 * minute becomes 1 or 5. A reward request calls the receive RPC for its type, marks the cached
 * info received and opens the reward popup. It then moves to the other tab if that reward is still
 * pending, or closes the check popup. Group or index mismatch errors rebuild the cached state.
 * rewardInfos stays null until InitAttendanceData runs, so the lookup methods need it called
 * first.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using EvtaRel;
using Melvezo;
using static Melvezo.ToyModule;
using IxmeZa;
using SELRINOR.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen
{
    public class AttendanceCheckModule : Module
    {
        private ServerDataModule serverData;
        /// <summary>
        /// Null until InitAttendanceData runs; a null value for a type means no reward group is
        /// active for it today.
        /// </summary>
        private Dictionary<AttendanceRewardType, AttendanceRewardInfo> rewardInfos;
        /// <summary>
        /// Update polls TryAttend once every checkTime seconds.
        /// </summary>
        private readonly float checkTime = 1f;
        private float timeSpan = 0f;
        /// <summary>
        /// Edge flag so Attend fires once when minute 1 or 5 begins, not on every poll during that
        /// minute.
        /// </summary>
        private bool isAttendTime = false;

        public override void OnRegistered()
        {
            base.OnRegistered();
            serverData = GameSystem.FindModule<ServerDataModule>();
        }

        public override void Update()
        {
            timeSpan += UnityEngine.Time.deltaTime;
            // timeSpan resets to zero rather than subtracting checkTime, so leftover time is
            // dropped and polls land slightly more than one second apart.
            if(timeSpan > checkTime)
            {
                TryAttend();
                timeSpan = 0f;
            }
        }

        [Melvezo.Handler]
        private void OnHandle(LoginModule.LoginSuccessMessage msg)
        {
            // State is built from the server data available at login before the attend RPC is
            // sent.
            InitAttendanceData();
            Attend();
        }

        [Melvezo.Handler]
        private void OnHandle(RefreshCall msg)
        {
            AttendanceCheckMessage.UpdateAttendanceCheckPopup message = new AttendanceCheckMessage.UpdateAttendanceCheckPopup();
            message.ChangeTab = null;
            // Refreshes the popup in place with the cached info for the requested type.
            message.RewardInfo = msg.IsWeekly ? FindRewardInfo(AttendanceRewardType.Weekly) : FindRewardInfo(AttendanceRewardType.Monthly);
            message.Dispatch();
        }

        [Melvezo.Handler]
        void OnHandle(AttendanceCheckMessage.RequestReward msg)
        {
            // The weekly and monthly branches differ only in the type requested and the other type
            // checked afterwards.
            if (msg.IsWeekly)
            {
                var rpc = GameSystem.FindModule<RPCModule>();
                rpc.Account.ReceiveAttendanceRewardAsync(AttendanceRewardType.Weekly, msg.RewardNameKey, msg.currentIndex,
                    (result) =>
                    {
                        var rewardInfo = FindRewardInfo(AttendanceRewardType.Weekly);
                        if (rewardInfo != null)
                        {
                            rewardInfo.IsReceive = true;
                        }
                        var rewards = new List<MailRewardData>(ZenviRen.MailParser.Parse(result.parcel.Data));

                        var openMessage = new ModalModule.OpenAttendanceRewardPopup();
                        // The popup index is one-based: currentIndex 0 opens it as day 1.
                        openMessage.Index = msg.currentIndex + 1;
                        openMessage.Rewards = rewards;
                        openMessage.Dispatch();

                        // If the monthly reward is still pending the popup switches to the monthly
                        // tab; otherwise both are done and the popup closes.
                        if (IsRewardNotReceived(AttendanceRewardType.Monthly))
                        {
                            var updateMessage = new AttendanceCheckMessage.UpdateAttendanceCheckPopup();
                            updateMessage.ChangeTab = AttendanceCheckMessage.Tab.Monthly;
                            updateMessage.RewardInfo = rewardInfo;
                            updateMessage.Dispatch();
                        }
                        else
                        {
                            new AttendanceCheckMessage.CloseAttendanceCheckPopup().Dispatch();
                        }

                        AfterReward();
                    },
                    (result) =>
                    {
                        Trace.Error("ReceiveAttendanceReward is Failed: " + result.msg);
                        // ShowErrorMessage reacts only to mismatch codes; any other failure is
                        // just logged.
                        ShowErrorMessage(result.msg, msg.IsWeekly);
                    });
            }
            else
            {
                var rpc = GameSystem.FindModule<RPCModule>();
                rpc.Account.ReceiveAttendanceRewardAsync(AttendanceRewardType.Monthly, msg.RewardNameKey, msg.currentIndex,
                    (result) =>
                    {
                        var rewardInfo = FindRewardInfo(AttendanceRewardType.Monthly);
                        if (rewardInfo != null)
                        {
                            rewardInfo.IsReceive = true;
                        }
                        var rewards = new List<MailRewardData>(ZenviRen.MailParser.Parse(result.parcel.Data));

                        var openMessage = new ModalModule.OpenAttendanceRewardPopup();
                        openMessage.Index = msg.currentIndex + 1;
                        openMessage.Rewards = rewards;
                        openMessage.Dispatch();

                        if (IsRewardNotReceived(AttendanceRewardType.Weekly))
                        {
                            var updateMessage = new AttendanceCheckMessage.UpdateAttendanceCheckPopup();
                            updateMessage.ChangeTab = AttendanceCheckMessage.Tab.Weekly;
                            updateMessage.RewardInfo = rewardInfo;
                            updateMessage.Dispatch();
                        }
                        else
                        {
                            new AttendanceCheckMessage.CloseAttendanceCheckPopup().Dispatch();
                        }

                        AfterReward();
                    },
                    (result) =>
                    {
                        Trace.Error("ReceiveAttendanceReward is Failed: " + result.msg);
                        ShowErrorMessage(result.msg, msg.IsWeekly);
                    });
            }
        }

        [Melvezo.Handler]
        void Handle(AttendanceCheckMessage.RequestCompReward msg)
        {

        }

        [Melvezo.Handler]
        private IEnumerator OnHandle(AutoRewardCall msg)
        {
            var tutorialModule = GameSystem.FindModule<TutorialModule>();
            // Auto-open is skipped only when a tutorial module exists and has attendance check
            // disabled; a missing module does not block it.
            if (tutorialModule != null && !tutorialModule.AttendanceCheckEnabled)
                yield break;

            if (IsRewardNotReceived(AttendanceRewardType.Monthly) || IsRewardNotReceived(AttendanceRewardType.Weekly))
            {
                // Waits a tenth of a second before opening the popup.
                yield return WaitFor.Seconds(0.1f);
                OpenAttendanceCheckPopup();
            }

            yield return null;
        }

        public void InitAttendanceData()
        {
            rewardInfos = new Dictionary<AttendanceRewardType, AttendanceRewardInfo>
            {
                {AttendanceRewardType.Weekly, InitRewards(AttendanceRewardType.Weekly)},
                {AttendanceRewardType.Monthly, InitRewards(AttendanceRewardType.Monthly)}
            };
        }

        private AttendanceRewardInfo InitRewards(AttendanceRewardType type)
        {
            var rewardSheet = AttendanceRewardDataRepository.Rewards[type];
            var timezoneOffset = serverData.User.Account.TryRead().timezoneOffset;

            // Converts the current UTC time to the attendance date under the account's timezone
            // offset, then to a DateTime in that timezone for comparing against group dates.
            var timestamp = SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC);
            var attendDate = EpochDate<EpochDateBorder.BorderAttendance>.FromTimestamp(timestamp, timezoneOffset);
            var dateTime = attendDate.ToTimestamp(timezoneOffset).ToDateTime(timezoneOffset.Timezone);

            var rewardData = serverData.User.AttendanceReward.ReadByKey(type);
            if (rewardData != null)
            {
                // Already received for this attendance date, so the stored group and index are
                // kept and marked received.
                if(rewardData.date >= attendDate)
                {

                    return new AttendanceRewardInfo(rewardData.sheet, rewardData.index, true);
                }
                else
                {
                    // The last receipt was on an earlier date, so the next day or a restart is
                    // chosen from the group active today.
                    var currentGroup = FindCurrentRewardGroup(rewardSheet, dateTime);
                    if (currentGroup != null)
                    {
                        // Same group with days left advances one day; for example, stored index 2
                        // in a group of 7 daily rewards gives index 3, while at index 6 the check
                        // 6+1 < 7 fails.
                        if(IsNextRewardAvailbale(rewardData, currentGroup))
                            return new AttendanceRewardInfo(currentGroup.Name, rewardData.index + 1, false);

                        // Otherwise restarts at day 0 if the group changed or the same group
                        // repeats; a finished non-repeating group falls through to null.
                        if (IsRestartable(rewardData, currentGroup))
                            return new AttendanceRewardInfo(currentGroup.Name, 0, false);
                    }
                }
            }
            else
            {
                // With no stored record, the active group starts at day 0.
                var currentGroup = FindCurrentRewardGroup(rewardSheet, dateTime);
                if (currentGroup != null)
                    return new AttendanceRewardInfo(currentGroup.Name, 0, false);
            }

            // Null means no group covers today, or the finished group does not repeat;
            // IsRewardNotReceived treats this as nothing to receive.
            return null;
        }

        public bool HasNotReceivedReward()
        {
            return IsRewardNotReceived(AttendanceRewardType.Monthly) || IsRewardNotReceived(AttendanceRewardType.Weekly);
        }

        public bool IsRewardNotReceived(AttendanceRewardType type)
        {
            var value = FindRewardInfo(type);
            return value != null && !value.IsReceive;
        }

        public AttendanceRewardInfo FindRewardInfo(AttendanceRewardType type)
        {
            AttendanceRewardInfo value;
            rewardInfos.TryGetValue(type, out value);
            return value;
        }

        private static AttendanceRewardGroupData FindCurrentRewardGroup(Dictionary<string, AttendanceRewardGroupData> rewardSheet, DateTime todayDateTime)
        {
            // Among groups whose date range includes today, both ends inclusive, the one with the
            // latest StartDate wins; no match gives null.
            var targetData = rewardSheet.Values.Where((x) => IsAvailableRewardGroup(x, todayDateTime)).OrderBy((x) => x.StartDate).LastOrDefault();
            return targetData;
        }

        private static bool IsNextRewardAvailbale(AttendanceRewardRow row, AttendanceRewardGroupData group)
        {
            return row.sheet == group.Name && row.index + 1 < group.DailyRewards.Count;
        }

        private static bool IsRestartable(AttendanceRewardRow row, AttendanceRewardGroupData group)
        {
            return row.sheet != group.Name || group.Repeat;
        }

        private static bool IsAvailableRewardGroup(AttendanceRewardGroupData group, DateTime today)
        {
            return group.StartDate <= today && today <= group.EndDate;
        }

        public void OpenAttendanceCheckPopup()
        {
            var message = new ModalModule.OpenAttendanceCheckPopup();
            // A type with null info counts as received, and IsWeekPeriod is true only when weekly
            // info exists.
            message.IsMonthRewardReceive = !IsRewardNotReceived(AttendanceRewardType.Monthly);
            message.IsWeekRewardReceive = !IsRewardNotReceived(AttendanceRewardType.Weekly);
            message.IsWeekPeriod = !(FindRewardInfo(AttendanceRewardType.Weekly) == null);
            message.Dispatch();
        }

        private void TryAttend()
        {
            if (!LoginModule.IsLoggedIn)
            {
                return;
            }

            // Uses the device's local clock minute, so Attend runs at minute 1 and again at minute
            // 5 of every hour, for example 10:01 and 10:05.
            int currentMinute = DateTime.Now.Minute;
            if (currentMinute == 1 || currentMinute == 5)
            {
                if (!isAttendTime)
                {
                    Attend();
                }
                isAttendTime = true;
            }
            else
            {
                isAttendTime = false;
            }
        }

        private void Attend()
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            if (rpc != null && rpc.Account != null)
            {
                rpc.Account.AttendAsync(
                        (result) =>
                        {
                            var mailModule = GameSystem.FindModule<MailModule>();
                            if (mailModule != null)
                            {
                                var key = "CUMULATIVE_REWARD";
                                // Rewards under this key come from the mail module and are shown
                                // in a mail reward popup dispatched with a 1.45 second delay.
                                var rewards = mailModule.PopRewards(key);

                                var openMessage = new ModalModule.OpenMailRewardCall();
                                openMessage.RewardKey = key;
                                openMessage.RewardDataList = rewards;
                                openMessage.DelayedDispatch(1.45f);
                            }
                        },
                        (result) => { Trace.Error($"Attend is Failed: " + result.msg); });
            }
        }

        private void AfterReward()
        {
            // Clears the attendance indicator only once neither type has a pending reward.
            if(!HasNotReceivedReward())
            {
                var updateIndicatorMessage = new ReddotMessage.UpdateIndicatorMessage();
                updateIndicatorMessage.Type = IndicatorData.AttendanceCheck;
                updateIndicatorMessage.IsIndicate = false;
                updateIndicatorMessage.Dispatch();
            }

            // A local push request of type AttendanceReward with hour 9 is dispatched after every
            // received reward, whether or not the other reward is still pending.
            var localPush = new ToyLocalPush();
            localPush.localPushType = LocalPushType.AttendanceReward;
            localPush.pushMsg = LocalizationDataRepository.TranslateText("Text/Push/AttendanceReward");
            localPush.hour = 9;
            localPush.Dispatch();
        }

        private void ShowErrorMessage(string err, bool isWeekly)
        {
            // Only these two codes reset state and show a dialogue; other errors are only logged
            // by the caller.
            if (err == "GROUP_MISMATCH" ||
                err == "INDEX_MISMATCH")
            {
                // Rebuilt before the dialogue so its confirm action refreshes the popup with
                // recalculated info for the same type.
                InitAttendanceData();

                ModalModule.OpenDialogueMessage message = new ModalModule.OpenDialogueMessage();
                message.Description = LocalizationDataRepository.TranslateText("Text/EventMode/Popup/Error/INVALID_TIME");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.OnConfirmAction = () =>
                {
                    AttendanceCheckMessage.UpdateAttendanceCheckPopup updateMessage = new AttendanceCheckMessage.UpdateAttendanceCheckPopup();
                    updateMessage.ChangeTab = null;
                    updateMessage.RewardInfo = isWeekly ? FindRewardInfo(AttendanceRewardType.Weekly) : FindRewardInfo(AttendanceRewardType.Monthly);
                    updateMessage.Dispatch();
                };
                message.Dispatch();
            }
        }

        public class RefreshCall : MessageBase
        {
            public bool IsWeekly { get; set; }
        }

        public class AutoRewardCall : MessageBase
        {

        }
    }
}
