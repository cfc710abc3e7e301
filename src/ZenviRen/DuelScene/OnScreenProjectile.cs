/*
 * Moves a trail object across a UI canvas along a curve that bulges to one side, and keeps the
 * curve inside the canvas width. Fire converts the world start and end points to canvas
 * coordinates and picks a bulge side and size. It shrinks the size with CheckBoundaries until
 * sampled points stay in bounds, then tweens the trail along the curve, calling onArrive and
 * despawning at the end. The generic MakePath only logs and returns the object to the pool, so
 * callers must use Fire with a canvas.
 */
using DG.Tweening;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;
using IxmeZa;
using UnityEngine.Rendering;
using System;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Canvas하위로 들어가며 정점은 카메라 뷰포트의 월드 좌표 밖으로 나띄는 것을 방지한다.
    /// </summary>
    class OnScreenProjectile : BaseProjectile
    {
        public OnScreenProjectile(ProjectileType type) : base(type) { }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            Debug.Log("OnScreenProjectile은 해당 타입으로 캐스팅하여 사용해야 합니다.");
            EffectPrefabPool.Despawn(obj);
        }

        public void Fire(Canvas canvas, Vector3 fromPosition, Vector3 toPosition, Action onArrive, bool? isLeftSide, float? magnitude)
        {
            RectTransform rTransform = canvas.GetComponent<RectTransform>();
            var ease = ProjectileData.EaseData;

            var trail = GameObject;

            trail.transform.SetParent(canvas.transform);
            trail.transform.localScale = Vector3.one;

            SetTrailRendererStartPosition(trail, fromPosition);

            trail.GetOrAddComponent<SortingGroup>().sortingOrder = 19;

            Camera worldCamera = canvas.worldCamera;
            Vector2 fromPos = worldCamera.WorldToCanvasPosition(rTransform, fromPosition);
            Vector2 toPos = worldCamera.WorldToCanvasPosition(rTransform, toPosition);

            Vector2 toVector = toPos - fromPos;

            // With no side given, the side follows horizontal direction: true when the target lies
            // to the right of the start.
            if (!isLeftSide.HasValue)
                isLeftSide = toPos.x > fromPos.x;

            float angle = isLeftSide == false ? -90 : 90;
            Vector2 orthogonalVector = toVector.Rotate(angle).normalized;
            // The bulge vector's length is 300 × clamp(distance / 300, 0.6, 1): a 150-unit path
            // gets 180, and a 600-unit path gets 300.
            Vector2 orthogonalVector2 = orthogonalVector * 300f * Mathf.Min(Mathf.Max(Vector2.Distance(toPos, fromPos) / 300f, 0.6f), 1);

            trail.transform.localPosition = fromPos;

            // Without a magnitude the size is random in 0.5–2; CheckBoundaries may shrink it and
            // may also flip the bulge vector through the ref argument.
            float size = magnitude ?? UnityEngine.Random.Range(0.5f, 2f);
            size = CheckBoundaries(size, fromPos, toPos, ref orthogonalVector2, canvas);

            float duration = ProjectileData.Duration;
            Action<float> action = t =>
            {
                // The factor t(1−t) is zero at both ends and peaks at 0.25 when t = 0.5, so a
                // 300-unit bulge at size 2 peaks 150 units off the straight line.
                var p1 = fromPos + toVector * t + (t * (1 - t) * orthogonalVector2 * size);

                trail.transform.localPosition = p1;
            };

            var pieceTween = DOTweenEx.ToFloat(0, 1, duration, (t) => { action(t); });
            pieceTween.SetEase(ease["PieceEase"]);
            pieceTween.OnComplete(() => { onArrive?.Invoke(); Despawn(); });
        }

        /// <summary>
        /// 영점 초과도 있을 수 있기 때문에 
        /// </summary>
        private float CheckBoundaries(float range, Vector2 from, Vector2 to, ref Vector2 ortho, Canvas canvas, int depth = 0)
        {
            // Past depth 10 the current range is returned without checking, which ends the
            // recursion.
            if (depth > 10)
                return range;

            // From depth 6 on, each call resets the range to 1 and negates ortho, so later
            // attempts alternate sides.
            if (depth > 5)
            {
                range = 1f;
                ortho = -ortho;
            }

            bool isSuccess = true;
            float size = range;
            // Samples the curve at t = 0, 0.1, 0.2 … and fails as soon as a point's |x| reaches
            // half the canvas's sizeDelta width; only x is checked.
            for (float t = 0; t <= 1; t += 0.1f)
            {
                var p1 = from + (to - from) * t + (t * (1 - t) * ortho * size);

                isSuccess = Mathf.Abs(p1.x) < canvas.GetComponent<RectTransform>().sizeDelta.x / 2;
                if (!isSuccess)
                    break;
            }

            // Each failure retries with 75% of the range, for example 2 → 1.5 → 1.125.
            return isSuccess ? size : CheckBoundaries(range * 0.75f, from, to, ref ortho, canvas, ++depth);
        }
    }
}
