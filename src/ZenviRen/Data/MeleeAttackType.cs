/*
 * Melee attack kinds; Default is 0, matching the zero default.
 */
namespace ZenviRen.Data {
    /// <summary>
    /// 近接攻撃タイプ
    /// </summary>
    public enum MeleeAttackType {
        Default,
        Sword,
        Kick,
        Stick,
        Claw,
        Bite,
    }
}
