using System;
using System.Linq;
namespace ZenviRen.Protocol
{
    /// <summary>
    /// デュエルの種類.
    /// </summary>
    public enum DuelType
    {
        // 直接対戦.
        Friend,

        // ランダムPVP.
        Instant,

        // シングル.
        Single,

        // ランキングPVP.
        Ranking,

        // ランキングPVP(AI).
        RankingAI,

        // チャレンジ.
        Challenge,

        // ラボアリーナ
        LabArena,

        /// <summary>
        /// Count is 7, one past LabArena at 6; new duel types go above it.
        /// </summary>
        Count,
    }
}
