using System;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// Ranked PVP: the user's record (the "rankingPVP" season record), the season the battle
    /// menu's ranked button shows, and the start of a ranked match.
    /// </summary>
    public class RankingManagerModule : Module
    {
        /// <summary>
        /// The season was read: its schedule and the season itself (either may be null).
        /// </summary>
        public class ReadSeasonInfoComplete : MessageBase
        {
            public ScheduleRow Schedule;
            public PVPSeason LastSeason;
        }

        /// <summary>
        /// Test tools: a win, a loss, or no record at all.
        /// </summary>
        public class IncreaseWinCall : MessageBase { }
        public class IncreaseLoseCall : MessageBase { }
        public class ClearRecordCall : MessageBase { }

        const string RecordKey = "rankingPVP";

        [Injection]
        RPCModule rpc;
        [Injection]
        ServerDataModule serverData;

        /// <summary>
        /// The user's ranked PVP record; null before the first ranked match.
        /// </summary>
        public SeasonRecordRow GetLastSeasonData()
        {
            return serverData.User.SeasonRecord.ReadByKey(RecordKey);
        }

        /// <summary>
        /// Starts looking for a ranked match; onComplete runs once the start is asked for.
        /// </summary>
        public void Initiate(Action onComplete)
        {
            new MVStateModule.SwitchToMatching(EvtaRel.Duel.DuelType.RankingPVP).Dispatch();
            onComplete?.Invoke();
        }

        /// <summary>
        /// The battle menu shows the ranked season: it is read as the menu opens.
        /// </summary>
        [Handler("Battle")]
        void OnHandle(MVStateModule.StateSwitchComplete msg)
        {
            rpc.RankingArena.ReadSeasonInfoAsync(
                result => new ReadSeasonInfoComplete { Schedule = result.schedule, LastSeason = result.lastSeason }.Dispatch(),
                error => Trace.Error("RankingArena.ReadSeasonInfo is Failed: " + error.msg));
        }

        [Handler]
        void OnHandle(IncreaseWinCall msg)
        {
            rpc.Testing.IncreaseRankingPVPWinAsync(result => { }, error => Trace.Error("IncreaseRankingPVPWin is Failed: " + error.msg));
        }

        [Handler]
        void OnHandle(IncreaseLoseCall msg)
        {
            rpc.Testing.IncreaseRankingPVPLoseAsync(result => { }, error => Trace.Error("IncreaseRankingPVPLose is Failed: " + error.msg));
        }

        [Handler]
        void OnHandle(ClearRecordCall msg)
        {
            rpc.Testing.ClearRankingPVPRecordAsync(result => { }, error => Trace.Error("ClearRankingPVPRecord is Failed: " + error.msg));
        }
    }
}
