/*
 * Builds the non-leader Captain Marvel shot on the melee base. It queues an optional StartFire
 * prefab and the projectile message at the current duration, then the hit prefab at the base's
 * OnHitStart.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region CaptainMarvel
    /// <summary>
    /// [FireMultipleProjectile] 패턴
    /// 캡틴마블 : 블리팅 샹크스 etc...
    /// </summary>
    public class CaptainMarvelCombatShot : MeleeCombatShotBase
    {
        public CaptainMarvelCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : 
            base(data, attacker, defender)
        {
            // StartFire is optional; without that key nothing is queued for it.
            if (data.Prefab.ContainsKey("StartFire"))
                TriggerMessage.PlayPrefab(messages, duration, attacker, data.Prefab["StartFire"]);            

            messages.Add(duration, new CaptainMarvelCombatMessage()
            {
                From = attacker.GetSlot(),
                Data = data,
                TargetPosition = defender.GetTargetPosition()
            });

            // time에 AttackStartTime을 더해주지 않는다. PrefabPresentation으로만 Prefab을 표현할 경우 AttackStartTime 값은 0으로 넣어준다.
            AttackStartTime += data.Timing["AttackStartTime"];

            // This runs after AttackStartTime has been increased, so OnHitStart is read after that
            // change.
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
    #endregion
}
