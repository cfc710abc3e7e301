using System;
using DG.Tweening;
using IxmeZa;
using Melvezo;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// A missile that drops on its target along a parabola: it rises a quarter of the distance
    /// above the straight line at the midpoint, faces its path, and goes back to the pool when it
    /// lands.
    /// </summary>
    public class ParabolicMissileProjectile : BaseProjectile
    {
        public ParabolicMissileProjectile(ProjectileType type) : base(type) {}

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            var toVector = toPosition - fromPosition;
            var peak = toVector.magnitude / 4f;

            var tween = DOTweenEx.ToFloat(0, 1, duration, t =>
            {
                var position = fromPosition + toVector * t;
                // 4 * (t - t²) is 0 at both ends and 1 at the midpoint.
                position = position.OverrideY(position.y + peak * 4 * (t - t * t));
                obj.transform.LookAt(position);
                obj.transform.position = position;
            });
            tween.SetEase(Ease.Linear);
            tween.OnComplete(() =>
            {
                onArrive?.Invoke();
                Despawn();
            });
            Holder.Add(tween);
        }
    }
}
