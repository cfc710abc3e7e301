using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZenviRen
{
    /// <summary>
    /// 양측 플레이어의 행동이력을 기록한다.
    /// </summary>
    class HistoryModule : Module
    {
        #region Properties

        /// <summary>
        /// [Denormalized Table] 양측 플레이어의 게임행동 이력
        /// </summary>
        public Dictionary<PlayerNo, Archive> Records { get; private set; }

        #endregion

        /// <summary>
        /// 게임이력을 기록을 위한 메세지
        /// </summary>
        public class RecordAction : MessageBase
        {
            public PlayerNo PlayerNo { get; set; }

            public List<string> Key { get; set; }

            public int Value { get; set; }
        }

        /// <summary>
        /// Only Player1 and Player2 get an archive, so recording or reading any other PlayerNo
        /// throws KeyNotFoundException.
        /// </summary>
        public override void OnRegistered()
        {
            var t = new Dictionary<PlayerNo, Archive>();
            t.Add(PlayerNo.Player1, new Archive());
            t.Add(PlayerNo.Player2, new Archive());
            this.Records = t;

            // The stopwatch is created here, so DuelStart must not be called before registration.
            duelStopWatch = new Stopwatch();
        }

        [Handler]
        void OnHandle(RecordAction msg)
        {
            Records[msg.PlayerNo].Record(msg.Key, msg.Value);
        }

        #region Function Public
        /// <summary>
        /// 키로 찾아서 기록된 값을 가져온다.
        /// </summary>
        public int GetResult(PlayerNo target, List<string> key)
        {
            return Records[target].Get(key);
        }

        /// <summary>
        /// 키로 찾아서 기록된 값을 가져온다.
        /// </summary>
        public int GetResult(PlayerNo target, string key)
        {
            return Records[target].Get(key);
        }

        Stopwatch duelStopWatch;
        
        /// <summary>
        /// History모듈에서 사용할 DuelStart시 StopWatch를 초기화 및 시작
        /// </summary>
        public void DuelStart()
        {
            // Reset comes before Start so each duel's time counts from zero, not from the previous
            // duel.
            duelStopWatch.Reset();
            duelStopWatch.Start();
        }

        /// <summary>
        /// History모듈에서 사용할 DuelEnd시 StopWatch 종료
        /// </summary>
        public void DuelEnd()
        {
            duelStopWatch.Stop();
        }

        /// <summary>
        /// 듀얼 플레이 시간 반환
        /// </summary>
        public TimeSpan GetElapsedTime()
        {
            // This value keeps growing until DuelEnd stops it, and is zero if DuelStart never ran.
            return duelStopWatch.Elapsed;
        }


        #endregion
    }
}
