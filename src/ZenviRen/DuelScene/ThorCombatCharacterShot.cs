/*
 * Thor's melee presentation: a slash illustration from the attacker's slot toward the defender's
 * target position at the hit start, then two hit prefabs on the defender.
 */
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ThorCombatCharacterShot : MeleeCombatShotBase
    {
        public ThorCombatCharacterShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base( data, attacker, defender )
        {
            //슬래시 일러스트.
            messages.Add(OnHitStart, new SlashCombatMessage()
            {
                Data = data,
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition()
            });

            //카드 타격 이펙트
            float stepOne = this.OnHitStart + data.Timing["HitDelay"];
            // Hit1 and Hit2 share one time, so they play layered; both keys and HitDelay are read
            // without fallbacks.
            messages.Add(stepOne, new PlayPrefabCombatMessage() { Target = Defender, Prefab = data.Prefab["Hit1"] });
            messages.Add(stepOne, new PlayPrefabCombatMessage() { Target = Defender, Prefab = data.Prefab["Hit2"] });
        }
    }
}
