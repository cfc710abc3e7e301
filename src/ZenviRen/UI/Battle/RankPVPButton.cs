/*
 * Shows the rank PVP banner's season state. When season info arrives, the handler chooses
 * LowLevel, Preparing or Unlock, writes a start time or an end time in local 12-hour form, and
 * passes the state name to two status selectors. The start button dispatches GoRankPVP, which
 * BattleModule turns into a switch to RankStandby. State starts as None in Awake. While it is
 * LowLevel, each later season message sets LowLevel again without reading the schedule.
 */
using ZenviRen.Localization;
using ZenviRen.UI;
using Melvezo;
using SilvervineServerEngine;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Battle
{
    public class RankPVPButton : MVUIPartBehaviour
    {
        /// <summary>
        /// Each value's name is sent to the status selectors through ToString, so renaming a value
        /// changes the status string.
        /// </summary>
        public enum RankPVPState
        {
            LowLevel,
            Preparing,
            Unlock,

            None,
        }

        [SceneObject("./ButtonGroup/StartButton")]
        private Button startButton = null;
        [SceneObject("./ButtonGroup/ReceiveRewardsButton")]
        private Button rewardButton = null;
        [SceneObject("./ButtonGroup")]
        private StatusSelector buttonGroupStatusSelector = null;
        [SceneObject("./SeasonInfo_Preparing/DateText")]
        private Text startTimeText = null;
        [SceneObject("./SeasonInfo_Progress/StatusText")]
        private Text seasonStatusText = null;
        [SceneObject("./SeasonInfo_Progress/DateText")]
        private Text endTimeText = null;

        [SceneObject("RankPVP")]
        private StatusSelector statusSelector = null;

        public float BandDuration = 10f;
        public RankPVPState State { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            State = RankPVPState.None;

            startButton.onClick.AddListener(() =>
            {
                new BattleMessage.GoRankPVP().Dispatch();
            });

            rewardButton.onClick.AddListener(() =>
            {
            });
        }

        /// <summary>
        /// The first Set on statusSelector receives the state name, and the second Set receives
        /// "GlowOff".
        /// </summary>
        public void SetState(RankPVPState state)
        {
            State = state;
            statusSelector.Set(state.ToString());
            buttonGroupStatusSelector.Set(state.ToString());

            statusSelector.Set("GlowOff");
        }

        [Handler]
        void OnReceiveRankInfo(RankingManagerModule.ReadSeasonInfoComplete msg)
        {
            // 스케줄 정보가 없는 경우
            if (msg.Schedule == null || msg.LastSeason == null || msg.LastSeason.startTime == null || msg.LastSeason.endTime == null || State == RankPVPState.LowLevel)
            {
                SetState(RankPVPState.LowLevel);
                return;
            }

            // 시즌 시작 전
            if (Timestamp.FromDateTime(System.DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC) < msg.Schedule.startTime)
            {
                var kvar = System.TimeZone.CurrentTimeZone.ToLocalTime(msg.Schedule.startTime.ToDateTime(SilvervineServerEngine.Timezone.UTC));

                // Converts the hour to 12-hour form: 0 becomes 12AM, 12 becomes 12PM, and 15
                // becomes 3PM.
                var hour = kvar.Hour;
                var amPm = "AM";
                if (hour >= 12)
                {
                    hour -= 12;
                    amPm = "PM";
                }
                if (hour == 0)
                {
                    hour = 12;
                }

                // Uses the schedule's start time, while the in-progress branch uses the last
                // season's end time.
                startTimeText.CheckDefaultFont().text = string.Format("STARTS ON <Color=#ffa200>{0}/{1} {2}{3}</color>", kvar.Month, kvar.Day, hour, amPm);
                SetState(RankPVPState.Preparing);
            }
            else // 시즌이 이미 시작 했을 때
            {
                var localKvar = System.TimeZone.CurrentTimeZone.ToLocalTime((msg.LastSeason.endTime.Value).ToDateTime(SilvervineServerEngine.Timezone.UTC));
                var hour = localKvar.Hour;
                var amPm = "AM";
                if (hour >= 12)
                {
                    hour -= 12;
                    amPm = "PM";
                }
                if (hour == 0)
                {
                    hour = 12;
                }

                var title = msg.LastSeason.seasonKey.Split(':');
                // The season number is the last colon-separated segment of seasonKey, converted
                // with ToInt.
                seasonStatusText.CheckDefaultFont().text = string.Format("Season {0} in progress", title.Last().ToInt());
                endTimeText.CheckDefaultFont().text = string.Format("ENDS ON <Color=#ffa200>{0}/{1} {2}{3}</color>", localKvar.Month, localKvar.Day, hour, amPm);
                SetState(RankPVPState.Unlock);
            }
        }
    }
}
