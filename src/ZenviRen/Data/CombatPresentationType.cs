/*
 * Combat presentation kinds; None is 2, so the zero default is Melee.
 */
using System;
namespace ZenviRen.Data
{
    /// <summary>
    /// 戦闘演出タイプ
    /// </summary>
    public enum CombatPresentationType
    {
        Melee,
        Range,
        None,
    }
}
