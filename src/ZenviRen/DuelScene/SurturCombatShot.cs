/*
 * Slash shot that runs the whole base slash sequence first, then also plays the Start prefab on
 * the attacker at EffectStartTime with no pivot.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 헐크와 차별점 : 시전부분에 이펙트 추가되었고 슬래시 이펙트로 사용
    /// </summary>
    public class SurturCombatShot : SlashCombatShot
    {
        public SurturCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            // EffectStartTime is indexed directly here, so it must exist even though the base
            // reads it through GetOrDefault.
            messages.Add(data.Timing["EffectStartTime"], new PlayPrefabCombatMessage()
            {
                Target = Attacker,
                Prefab = data.Prefab["Start"],
            });
        }
    }
}
