/*
 * Flies a particle-system missile from one point to another along a randomly bent quadratic Bézier
 * curve, driven by a linear 0-to-1 tween. MakePath keeps the particle object hidden and stopped
 * until the tween starts playing. On each tween step it moves the missile and, if enabled, turns
 * it. When the tween ends it calls onArrive and despawns the missile. The activeLookAt flag set by
 * SetLookAtNewPosition is read on every step, so changing it takes effect mid-flight.
 */
using UnityEngine;
using System;
using ZenviRen.Data;
using IxmeZa;
using DG.Tweening;
using ZenviRen.Presentation;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class MissileProjectile : BaseProjectile
    {
        private bool activeLookAt;

        public MissileProjectile(ProjectileType type) : base(type) 
        {
            activeLookAt = true;
        }

        public void SetLookAtNewPosition(bool active)
        {
            activeLookAt = active;
        }

        public Vector3 GetDistributedTargetPosition(Vector3 toPos)
        {
            // Adds a random offset within ±RandomOffsetX and ±RandomOffsetY from the projectile
            // data, so several missiles spread around one target; z is unchanged.
            return toPos + new Vector3(UnityEngine.Random.Range(-ProjectileData.FloatData["RandomOffsetX"], ProjectileData.FloatData["RandomOffsetX"]), UnityEngine.Random.Range(-ProjectileData.FloatData["RandomOffsetY"], ProjectileData.FloatData["RandomOffsetY"]), 0);
        }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            ParticleSystem missile = obj.GetComponent<ParticleSystem>();

            missile.transform.position = fromPosition;
            missile.gameObject.SetActive(false);
            missile.Stop();

            Vector3 toVector = (toPosition - fromPosition);
            // The control point lies 10–30% of the flight distance from the start, in a direction
            // within 45 degrees of world up (rotated about z); for example, a 10-unit flight puts
            // it 1 to 3 units out.
            float distance = toVector.magnitude * UnityEngine.Random.Range(0.1f, 0.3f);
            Vector3 orthogonalVector = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-45f, 45f)) * Vector3.up;

            var v0 = fromPosition;
            var v1 = fromPosition + orthogonalVector * distance;

            Action<float> action = t =>
            {
                var v2 = toPosition;
                // At t = 0.5 this gives 0.25·v0 + 0.5·v1 + 0.25·v2, so the curve bends toward v1
                // but never reaches it.
                var targetPosition = (1 - t) * (1 - t) * v0 + 2 * (1 - t) * t * v1 + t * t * v2;
                
                // Turning toward the next point before moving there keeps the missile facing its
                // direction of travel.
                if (activeLookAt)
                    missile.transform.LookAt(targetPosition);

                missile.transform.position = targetPosition;
            };

            var tween = DOTweenEx.ToFloat(0, 1, duration, action);
            tween.SetEase(Ease.Linear);

            tween.OnPlay(() => 
            {
                missile.gameObject.SetActive(true);
                missile.Play();
            });

            tween.OnComplete(() => 
            {
                if (onArrive != null)
                    onArrive();

                Despawn();
            });

            Holder.Add(tween);
        }
    }
}
