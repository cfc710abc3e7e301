using System;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// The advanced arena (challenge): its season as the server last told it, and the reward of
    /// the season before.
    /// </summary>
    public class ChallengeModule : Module
    {
        [Injection]
        RPCModule rpc;

        /// <summary>
        /// The season read last; null before the first read.
        /// </summary>
        public PVPSeason LastSeason { get; private set; }
        public ScheduleRow Schedule { get; private set; }

        /// <summary>
        /// The arena can be played: its season runs now.
        /// </summary>
        public bool IsAvailableArena()
        {
            if (LastSeason == null || LastSeason.phase != SeasonPhase.Running)
                return false;

            var now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            return (LastSeason.startTime == null || LastSeason.startTime.Value <= now)
                && (LastSeason.endTime == null || now < LastSeason.endTime.Value);
        }

        /// <summary>
        /// Reads the season from the server; onRead gets the season and its schedule (either may
        /// be null), or nulls when the call fails.
        /// </summary>
        public void ReadSeasonInfo(Action<PVPSeason, ScheduleRow> onRead)
        {
            rpc.Challenge.ReadSeasonInfoAsync(ChallengeType.Advanced,
                result =>
                {
                    LastSeason = result.lastSeason;
                    Schedule = result.schedule;
                    onRead?.Invoke(LastSeason, Schedule);
                },
                error =>
                {
                    Trace.Error("Challenge.ReadSeasonInfo is Failed: " + error.msg);
                    onRead?.Invoke(null, null);
                });
        }

        /// <summary>
        /// onRead gets whether the last season's reward waits, the rank and the record of that
        /// season; a failed call reads as no reward.
        /// </summary>
        public void ReadRewardInfo(Action<bool, int?, ChallengeSeasonRecordRow> onRead)
        {
            rpc.Challenge.ReadRewardInfoAsync(
                result => onRead?.Invoke(result.available, result.rank, result.record),
                error =>
                {
                    Trace.Error("Challenge.ReadRewardInfo is Failed: " + error.msg);
                    onRead?.Invoke(false, null, null);
                });
        }

        /// <summary>
        /// Takes the reward; onReceived runs once it is the user's.
        /// </summary>
        public void ReceiveReward(Action onReceived)
        {
            rpc.Challenge.ReceiveRewardAsync(
                result => onReceived?.Invoke(),
                error => Trace.Error("Challenge.ReceiveReward is Failed: " + error.msg));
        }
    }
}
