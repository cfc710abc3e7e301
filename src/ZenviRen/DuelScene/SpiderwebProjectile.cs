/*
 * Sends a particle object in a straight line at constant speed from start to target over the given
 * duration, then calls onArrive and despawns it.
 */
using System;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

namespace ZenviRen.DuelScene
{
    class SpiderwebProjectile : BaseProjectile
    {
        public SpiderwebProjectile(ProjectileType type) : base(type) { }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            ParticleSystem projectile = obj.GetComponent<ParticleSystem>();
            
            projectile.gameObject.SetActive(false);
            projectile.Stop();
            projectile.transform.position = fromPosition;

            // Faces the target once before moving; the direction is not updated during flight.
            projectile.transform.LookAt(toPosition);
            // Sorting order 1 on a SortingGroup sets where this object draws relative to other
            // sorted renderers.
            projectile.gameObject.GetOrAddComponent<SortingGroup>().sortingOrder = 1;

            projectile.transform.position = fromPosition;

            var tween = projectile.transform.DOMove(toPosition, duration);
            tween.SetEase(Ease.Linear);

            // The object stays hidden until the tween begins, and only its active state is
            // restored here.
            tween.OnPlay(() => 
            {
                projectile.gameObject.SetActive(true);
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
