using System.Collections.Generic;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The helpers that the trigger handlers share.
    /// </summary>
    partial class TriggerShotModule
    {
        /// <summary>
        /// Plays the prefab under Root, stretched from one point to the other and aimed at it.
        /// </summary>
        void SpawnAndTransformObjectByTriggerPrefab(TriggerPrefab prefab, StarLordAnnihilationConquestCombatLeader msg, Vector3 fromPosition, Vector3 toPosition)
        {
            var obj = EffectTool.PlayOnce(prefab.Prefab, Root);
            ProcessColorVariation(obj, prefab);
            TriggerPrefabHelper.ProcessLaserEffect(Root, obj, fromPosition, toPosition);
        }

        /// <summary>
        /// PlayDamaged, with the hit prefab moved by offset and turned by angle around Z.
        /// </summary>
        void PlayDamaged(Character character, CharacterHitData hitData, TriggerPrefab prefab, Vector3 offset, float angle)
        {
            PlayDamaged(character, hitData);
            if (character == null || prefab == null)
            {
                return;
            }

            var obj = PlayPrefab(character, prefab);
            if (obj != null)
            {
                obj.transform.localPosition += offset;
                var euler = obj.transform.localEulerAngles;
                obj.transform.localEulerAngles = new Vector3(euler.x, euler.y, angle);
            }
        }

        /// <summary>
        /// The columns of the board as their pivots see them: column 0 is on the right.
        /// </summary>
        static class Column
        {
            public enum Type
            {
                Right,
                Center,
                Left,
            }
        }

        /// <summary>
        /// The point that a projectile aims at for a character standing at position.
        /// </summary>
        Vector3 PopCharacterPosition(Vector3 position)
        {
            return position;
        }

        /// <summary>
        /// Plays the OnHitEffect prefab on the slot, or under Root when there is none.
        /// </summary>
        void PlayHitEffect(Dictionary<string, TriggerPrefab> prefab, Slot to = null)
        {
            if (to == null)
            {
                ProcessColorVariation(EffectTool.PlayOnce(prefab["OnHitEffect"].Prefab, Root), prefab["OnHitEffect"]);
                return;
            }

            PlayPrefab(to, prefab["OnHitEffect"]);
        }

        /// <summary>
        /// A knife flies from one transform to the other in duration seconds; the target's
        /// character takes the hit when it lands.
        /// </summary>
        void LaunchKnife(Transform from, Transform to, Slot target, CharacterHitData hitData, float duration)
        {
            var knife = ProjectileFactory.CreateProjectile(ProjectileType.Knife);
            knife.Duration = duration;
            knife.Fire(from.position, to.position, () => PlayDamaged(target.Character, hitData));
        }

        /// <summary>
        /// action runs at once and then once per hit length (CharacterHitData.DefaultHitData's
        /// Duration) until duration seconds have passed.
        /// </summary>
        void RepeatUntil(float duration, System.Action action)
        {
            var interval = CharacterHitData.DefaultHitData.Duration;
            var seq = DOTween.Sequence();
            for (float time = 0; time < duration; time += interval)
            {
                seq.AppendCallbackFix(() => action());
                seq.AppendIntervalFix(interval);
            }
            Holder.Add(seq);
        }

        /// <summary>
        /// The character's figure image shakes by strength (x, y) for duration; randomness is the
        /// share of DOTween's 90-degree randomness.
        /// </summary>
        void ShakeCharacter(Character character, Vector2 strength, float duration, float randomness)
        {
            Holder.Add(character.FigureImageTransform.DOShakePosition(duration, new Vector3(strength.x, strength.y), 10, 90f * randomness));
        }

        /// <summary>
        /// Fires the projectile prefab from the point to the slot's character (or the slot), and
        /// plays the hit prefab there when it lands.
        /// </summary>
        void FireProjectile(Vector3 fromPosition, Slot target, TriggerPrefab projectile, TriggerPrefab hit)
        {
            var toPosition = target.Character != null ? target.Character.CharacterCenterTransform.position : target.transform.position;
            var proj = ProjectileFactory.CreateProjectile(ProjectileType.Default, projectile.Prefab);
            ProcessColorVariation(proj.GameObject, projectile);
            proj.Fire(fromPosition, toPosition, () => PlayPrefab(target, hit));
        }

        /// <summary>
        /// PlayPrefab on the slot; with effectRootShake, the played effect shakes over its own
        /// length.
        /// </summary>
        GameObject PlayPrefab(Transform parent, TriggerPrefab prefab)
        {
            var obj = PlayOnceInternal(prefab.Prefab, parent, null, prefab.EffectType, prefab.EffectLocation);
            return obj == null ? null : ProcessColorVariation(obj, prefab);
        }

        /// <summary>
        /// PlayPrefab on the slot; with effectRootShake, the played effect shakes over its own
        /// length.
        /// </summary>
        GameObject PlayPrefab(Slot slot, TriggerPrefab prefab, bool effectRootShake)
        {
            var obj = PlayPrefab(slot, prefab);
            if (obj != null && effectRootShake)
            {
                Holder.Add(obj.transform.DOShakePosition(EffectTool.GetTotalDuration(obj)));
            }
            return obj;
        }
    }
}
