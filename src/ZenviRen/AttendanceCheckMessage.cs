/*
 * Defines the attendance reward state and the messages exchanged between the attendance module and
 * its popups. AttendanceRewardInfo holds a reward group name key, a day index and whether the
 * current day's reward was received. The nested message classes open, close and refresh the check
 * popup, request weekly or monthly rewards, and show a reward popup.
 */
using ZenviRen.Data;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen
{
    public class AttendanceRewardInfo
    {
        public string RewardNameKey;
        public int CurrentIndex;
        public bool IsReceive;

        public AttendanceRewardInfo(string rewardNameKey, int currentIndex, bool isReceive)
        {
            RewardNameKey = rewardNameKey;
            CurrentIndex = currentIndex;
            IsReceive = isReceive;
        }
    }

    public class AttendanceCheckMessage
    {
        public enum Tab
        {
            Weekly,
            Monthly
        }

        public class ShowAttendanceCheckPopup : MessageBase { }

        public class CloseAttendanceCheckPopup : MessageBase { }

        public class UpdateAttendanceCheckPopup : MessageBase
        {
            /// <summary>
            /// The module sets null when refreshing in place and a tab when moving the popup to the
            /// other reward type.
            /// </summary>
            public Tab? ChangeTab;
            public AttendanceRewardInfo RewardInfo;
        }

        public class RequestReward : MessageBase
        {
            public string RewardNameKey;
            public int currentIndex;
            public bool IsWeekly;
        }

        public class RequestCompReward : MessageBase
        {
            public string RewardNameKey;

            public bool IsWeekly;
        }

        public class ShowAttendanceRewardPopup : MessageBase
        {
            public AttendanceRewardGroupData RewardGroupData
            {
                get; set;
            }
            public List<string> RandomBoxCard1
            {
                get; set;
            }
            public List<string> RandomBoxCard2
            {
                get; set;
            }
        }
    }
}
