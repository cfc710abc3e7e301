using System;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// A shot that bends to one side on its way (a quadratic Bezier curve whose control point lies
    /// a fifth of the way off the line, to a random side), facing its path. It stays where it lands
    /// until MoveToDirection carries it off.
    /// </summary>
    public class CurveProjectile : BaseProjectile
    {
        public CurveProjectile(ProjectileType type) : base(type) {}

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            var toVector = toPosition - fromPosition;
            var side = UnityEngine.Random.Range(0, 2) == 0 ? -1f : 1f;
            var sideVector = new Vector3(-toVector.y, toVector.x, 0f) * (0.2f * side);

            var v0 = fromPosition;
            var v1 = fromPosition + toVector * 0.5f + sideVector;
            var v2 = toPosition;

            var tween = DOTweenEx.ToFloat(0, 1, duration, t =>
            {
                var position = (1 - t) * (1 - t) * v0 + 2 * (1 - t) * t * v1 + t * t * v2;
                obj.transform.LookAt(position);
                obj.transform.position = position;
            });
            tween.SetEase(Ease.Linear);
            tween.OnComplete(() => onArrive?.Invoke());
            Holder.Add(tween);
        }
    }
}
