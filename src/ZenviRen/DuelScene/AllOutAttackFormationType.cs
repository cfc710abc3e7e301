/*
 * All-out attack formations numbered implicitly from NormalFinish = 0 to UltimateBattleLineFinish
 * = 10; inserting an entry renumbers the ones after it.
 */
using ZenviRen.Data;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// ALLアタック配置タイプ
    /// </summary>
    public enum AllOutAttackFormationType
    {
        NormalFinish,
        OneLine,
        CrossFinish,
        HeavyAttackFinish,
        HeavyCrossFinish,
        SecondAttackFinish,
        ThridAttackFinish,
        FourthAttackFinish,
        FifthAttackFinish,
        SuperHexagonFinish,
        UltimateBattleLineFinish,
    }
}
