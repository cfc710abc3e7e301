using System;
using System.Collections.Generic;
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
    public partial class ChallengeModule : Module
    {
        /// <summary>
        /// Whether the arena can be entered now; a handler answers true only then. ShowMessage
        /// tells the player why not.
        /// </summary>
        public class Playable : QueryBase
        {
            public bool ShowMessage;
        }

        /// <summary>
        /// The arena screen's list tab changed (or was first set): 0 the top rankers, 1 the
        /// rankers near the player, 2 the tiers' rating ranges.
        /// </summary>
        public class RefreshCall : MessageBase
        {
            public int CurrentIndex;
        }

        /// <summary>
        /// The arena screen's start button: a duel against an opponent the server picks.
        /// </summary>
        public class StartDuelCall : MessageBase
        {
        }

        [Injection]
        RPCModule rpc;

        [Injection]
        ServerDataModule serverData;

        [Injection]
        DeckModule deckModule;

        /// <summary>
        /// The player's tier and score as the last ranking read gave them; null before.
        /// </summary>
        public string MyTier { get; private set; }
        public int? MyScore { get; private set; }
        /// <summary>
        /// The player's rank and the top rankers, as the last ranking read gave them.
        /// </summary>
        public int? MyRank { get; private set; }
        public List<ChallengeUserInfo> Top { get; private set; } = new List<ChallengeUserInfo>();
        /// <summary>
        /// The player's season record as it was when the last duel started.
        /// </summary>
        public ChallengeSeasonRecordRow PreMyInfo { get; private set; }
        /// <summary>
        /// Everyone ranked this season, as the last ranking read gave it.
        /// </summary>
        public int TotalUserCount { get; private set; }

        ChallengeSeasonRecordRow myInfo;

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
        /// The player's record of this season as last read; null before the first read.
        /// </summary>
        public ChallengeSeasonRecordRow ReadMyInfo()
        {
            return myInfo;
        }

        /// <summary>
        /// The wins of the player's record, which set the arena's penalty.
        /// </summary>
        public int GetWinCount()
        {
            return myInfo == null ? 0 : myInfo.win;
        }

        /// <summary>
        /// Reads the player's record of this season; onRead gets it, or null when the call fails.
        /// </summary>
        public void ReadSeasonRecord(Action<ChallengeSeasonRecordRow> onRead)
        {
            rpc.Challenge.ReadSeasonRecordAsync(
                result =>
                {
                    myInfo = result.record;
                    onRead?.Invoke(myInfo);
                },
                error =>
                {
                    Trace.Error("Challenge.ReadSeasonRecord is Failed: " + error.msg);
                    onRead?.Invoke(null);
                });
        }

        /// <summary>
        /// Reads the ranking of a season (null: the last one read), then the player's record;
        /// onRead gets the player's place, the top rankers, those near the player and the
        /// friends. A failed call reads as nobody.
        /// </summary>
        public void ReadRanking(string seasonKey, Action<ChallengeUserInfo, List<ChallengeUserInfo>, List<ChallengeUserInfo>, List<ChallengeUserInfo>> onRead)
        {
            if (seasonKey == null)
                seasonKey = LastSeason != null ? LastSeason.seasonKey : string.Empty;
            rpc.Challenge.ReadRankingAsync(seasonKey,
                result =>
                {
                    if (result.myInfo != null)
                    {
                        MyTier = result.myInfo.tier;
                        MyScore = result.myInfo.score;
                    }
                    MyRank = result.myInfo != null ? result.myInfo.rank : (int?)null;
                    Top = result.topRankers ?? new List<ChallengeUserInfo>();
                    TotalUserCount = result.totalCount ?? 0;
                    ReadSeasonRecord(record => onRead?.Invoke(result.myInfo,
                        result.topRankers ?? new List<ChallengeUserInfo>(),
                        result.nearbyRankers ?? new List<ChallengeUserInfo>(),
                        result.friends ?? new List<ChallengeUserInfo>()));
                },
                error =>
                {
                    Trace.Error("Challenge.ReadRanking is Failed: " + error.msg);
                    onRead?.Invoke(null, new List<ChallengeUserInfo>(), new List<ChallengeUserInfo>(), new List<ChallengeUserInfo>());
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
