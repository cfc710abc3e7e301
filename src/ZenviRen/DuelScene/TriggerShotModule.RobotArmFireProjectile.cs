using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        /// <summary>
        /// One of the caster's robot arms strikes the slot: a projectile of the default kind flies
        /// from the caster's centre to the slot's character (or the slot) in "RobotArmDuration"
        /// seconds (the projectile's own length without it); on landing the target is hit and
        /// takes hitData.
        /// </summary>
        void RobotArmFireProjectile(Character from, Slot target, Dictionary<string, float> timing, CharacterHitData hitData)
        {
            var targetCharacter = target.Character;
            var toTransform = targetCharacter != null ? targetCharacter.CharacterCenterTransform : target.transform;

            var arm = ProjectileFactory.CreateProjectile(ProjectileType.Default);
            arm.Duration = timing.GetOrDefault("RobotArmDuration", arm.Duration);
            arm.Fire(from.CharacterCenterTransform.position, toTransform.position, () =>
            {
                EffectFactory.SimpleHit(toTransform);
                PlayDamaged(targetCharacter, hitData);
            });
        }
    }
}
