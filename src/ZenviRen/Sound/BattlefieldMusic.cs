using UnityEngine;
namespace ZenviRen.Sound
{
    /// <summary>
    /// 戦闘音楽
    /// </summary>
    public enum BattlefieldMusic
    {
        /// <summary>
        /// Normal is 0, the music of an unset field.
        /// </summary>
        Normal,      // 通常状態
        UserDanger,     // 味方ピンチ
        OppDanger,     // 敵ピンチ
        UserWinning,    // 自分の優勢(そこそこ勝ってる)
        UserLosing,    // 自分の劣勢(そこそこ負けている)
    }
}
