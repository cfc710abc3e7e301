using ZenviRen.Protocol;
using ZenviRen.Data;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// バトルフィールドの効果
    /// </summary>
    internal enum BattlefieldEffectType
    {
        /// <summary>
        /// 効果なし
        /// </summary>
        None,
        /// <summary>
        /// 炎地帯
        /// </summary>
        FlameGround,
        /// <summary>
        /// 氷結地帯
        /// </summary>
        FrozenGround,
    }
}
