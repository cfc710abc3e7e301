/*
 * Shows the arena entry card based on an InitializeArenaButton message. The handler picks one of
 * three states. LowLevel is used when the season or schedule data is missing or unusable.
 * Preparing applies before the scheduled start and shows the start date. Unlock shows the season
 * number and end date. Each state's name is passed to both status selectors, and a pending season
 * reward then turns the glow on and shows the reward button. The start and reward buttons dispatch
 * BattleMessage requests.
 */
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.UI.Battle;
using EvtaRel;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

namespace ZenviRen.UI.Battle
{
    partial class ArenaButton : MVUIPartBehaviour
    {
        public ArenaState State { get; private set; }

        [SceneObject("./ButtonGroup/StartButton")]
        Button startButton;
        [SceneObject("./ButtonGroup/ReceiveRewardsButton")]
        Button rewardButton;
        [SceneObject("./ButtonGroup")]
        StatusSelector buttonGroupStatusSelector;

        [SceneObject("./SeasonInfo_Preparing/DateText")]
        Text startTimeText;
        [SceneObject("./SeasonInfo_Progress/StatusText")]
        Text seasonStatusText;
        [SceneObject("./SeasonInfo_Progress/DateText")]
        Text endTimeText;

        [SceneObject("AdvancedArena")]
        StatusSelector statusSelector;

        protected override void Awake()
        {
            base.Awake();

            // Stays None until the first InitializeArenaButton arrives; BattleContentsSelect reads
            // State to decide whether this card is moved to the end of the list.
            State = ArenaState.None;

            startButton.onClick.AddListener(() =>
            {
                new BattleMessage.GoArena().Dispatch();
            });
            rewardButton.onClick.AddListener(() =>
            {
                new BattleMessage.ReceiveArenaReward().Dispatch();
                // After the reward request, the glow is turned off and the current State is
                // applied again. This replaces the ReceiveRewards button group that the handler
                // set.
                statusSelector.Set("GlowOff");
                SetState(State);
            });
        }

        #region Handler
        [Handler]
        void OnHandler(InitializeArenaButton msg)
        {
            var season = msg.Season;
            var schedule = msg.Schedule;
            var isSeasonReward = msg.IsSeasonReward;

            // Missing schedule or season, no season end time, or a phase other than Running,
            // Preparing or Finishing all fall back to LowLevel.
            if (schedule == null || 
                season == null ||
                season.endTime.HasValue == false ||
                (season.phase != SeasonPhase.Running &&
                 season.phase != SeasonPhase.Preparing &&
                 season.phase != SeasonPhase.Finishing))
            {
                startTime.gameObject.SetActive(true);
                endTime.gameObject.SetActive(false);
                State = ArenaState.LowLevel;
                SetState(State);
                statusSelector.Set("GlowOff");
            }
            else if (SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC) < schedule.startTime)
            {
                startTime.gameObject.SetActive(true);
                endTime.gameObject.SetActive(false);

                // Server timestamps are in UTC, so they are converted to the device's local time
                // before being shown.
                var localStartTime = TimeZone.CurrentTimeZone.ToLocalTime(schedule.startTime.ToDateTime(SilvervineServerEngine.Timezone.UTC));
                // Converted to a 12-hour clock: hour 0 gives 12AM, 12 gives 12PM and 15 gives 3PM.
                int startHour = localStartTime.Hour;
                string startAmPm = "AM";
                if (startHour >= 12)
                {
                    startHour -= 12;
                    startAmPm = "PM";
                }
                if (startHour == 0)
                {
                    startHour = 12;
                }
                startTimeText.CheckDefaultFont().text = $"STARTS ON <Color=#ffa200>{localStartTime.Month}/{localStartTime.Day} {startHour}{startAmPm}</color>";
                State = ArenaState.Preparing;
                SetState(State);
                statusSelector.Set("GlowOff");
            }
            else
            {
                startTime.gameObject.SetActive(false);
                endTime.gameObject.SetActive(true);

                DateTime localEndTime = TimeZone.CurrentTimeZone.ToLocalTime(season.endTime.Value.ToDateTime(SilvervineServerEngine.Timezone.UTC));
                var endHour = localEndTime.Hour;
                string endAmPm = "AM";
                if (endHour >= 12)
                {
                    endHour -= 12;
                    endAmPm = "PM";
                }
                if (endHour == 0)
                {
                    endHour = 12;
                }
                // The season key is split on ':', and its last part is read as a number (0 if that
                // fails) and reduced by one. A last part of "5" shows "Season 4 in progress".
                var sKey = season.seasonKey.Split(':');
                seasonStatusText.CheckDefaultFont(). text = $"Season {((sKey.Last()).ToInt(0) - 1)} in progress";
                endTimeText.CheckDefaultFont().text = $"ENDS ON <Color=#ffa200>{localEndTime.Month}/{localEndTime.Day} {endHour}{endAmPm}</color>";
                State = ArenaState.Unlock;
                SetState(State);
                statusSelector.Set("GlowOff");
            }

            // Runs after the state is chosen, so a pending reward overrides the glow and the
            // button group in any state.
            if (isSeasonReward)
            {
                statusSelector.Set("GlowOn");
                buttonGroupStatusSelector.Set(ArenaState.ReceiveRewards.ToString());
            }
        }

        /// <summary>
        /// Both selectors are given the enum name as their status key, so status names must match
        /// ArenaState member names.
        /// </summary>
        void SetState(ArenaState state)
        {
            statusSelector.Set(state.ToString());
            buttonGroupStatusSelector.Set(state.ToString());
        }
        #endregion

        public class InitializeArenaButton : MessageBase
        {
            public PVPSeason Season;
            public ScheduleRow Schedule;
            public bool IsSeasonReward;
        }

        /// <summary>
        /// None is only the value before initialization, and ReceiveRewards is only ever shown on
        /// the button group.
        /// </summary>
        public enum ArenaState
        {
            LowLevel,
            Preparing,
            Unlock,
            ReceiveRewards,
            None,
        }

    }
}
