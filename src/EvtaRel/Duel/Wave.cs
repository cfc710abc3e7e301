using System;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public enum WaveNo
    {
        _0,
        _1,
        _2,
        _3,
        _4,
    }

    /// <summary>
    /// The wave a wave-based stage is in, and whether this turn the waiting enemies appear.
    /// </summary>
    public class Wave : ICloneable
    {
        public enum Number
        {
            First,
            Second,
            Third,
            Fourth,
            Fifth,
        }

        [JsonConstructor]
        public Wave(WaveNo no, bool isNoticeRecruitTurn)
        {
            No = no;
            IsNoticeRecruitTurn = isNoticeRecruitTurn;
        }

        [JsonProperty] public WaveNo No { get; set; }
        [JsonProperty] public bool IsNoticeRecruitTurn { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
