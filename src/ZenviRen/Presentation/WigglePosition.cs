/*
 * Jitters this transform's local position around the position it had when enabled. Each Update
 * counts down a segment timer; when the segment is near its end, it builds a fresh set of
 * Gaussian-random target points and a new curve through them, starting from the current
 * interpolated position so motion does not jump. Between refreshes, the transform follows that
 * curve by elapsed fraction. With useInterpolation, ten points are joined by a monotone cubic
 * curve; without it, motion is a straight line to one point.
 */
namespace ZenviRen.Presentation
{
    using System;
    using System.Linq;
    using UnityEngine;
    using Melvezo;
    using IxmeZa;

    [AddComponentMenu("Presentation/Wiggle Position")]
    public partial class WigglePosition : MonoBehaviour
    {
        private void Refresh()
        {
            // Snaps back to the recorded origin and empties the points so the next Update starts a
            // new segment from the origin.
            this.transform.localPosition = this.org;
            this.nextDests.Clear();
            this.remainSeconds = 0.0f;
            this.interpolation = null;
        }

        [UnityHandler]
        private void OnEnable()
        {
            // Builds the random source used by GetNextRandomPosition and records the origin that
            // every offset is added to.
            var rand = new System.Random((int)((Time.unscaledTime * 1000.0f) - Mathf.Floor(Time.unscaledTime * 1000.0f)));
            this.random = rand;

            this.cachedTransform = this.transform;
            this.org = this.transform.localPosition;
        }

        private Vector3 GetNextRandomPosition()
        {
            Vector3 nextLocalPosition;
            // Each axis is drawn from a zero-mean normal distribution with variance 0.2, then
            // multiplied by that axis's strength.
            nextLocalPosition.x = (float)GaussianDistributesRandom.NextGaussian(random, 0.0, Math.Sqrt(0.2)) * this.strenthX;
            nextLocalPosition.y = (float)GaussianDistributesRandom.NextGaussian(random, 0.0, Math.Sqrt(0.2)) * this.strenthY;
            nextLocalPosition.z = (float)GaussianDistributesRandom.NextGaussian(random, 0.0, Math.Sqrt(0.2)) * this.strenthZ;

            return nextLocalPosition;
        }

        [UnityHandler]
        private void Update()
        {
            const int InterpolationCount = 10;

            // dest를 구성하는 값은 3가지임. inverse_freq, useInterpolation, nextRandomPosition
            var intCount = this.useInterpolation ? InterpolationCount : 1;
            // Segment length in seconds: with frequency 2 and interpolation on, 10 points take 1/2
            // × 10 = 5 seconds; without it, one point takes 0.5 seconds.
            var inverseFreq = 1.0f / this.frequency * intCount;
            var interpolationRate = this.useInterpolation ? 0.1f : 0.0f;

            this.remainSeconds -= Time.deltaTime;

            // t is the elapsed fraction of the current segment, clamped to 0..1 for the curve.
            var t = Mathf.Clamp((inverseFreq - this.remainSeconds) / inverseFreq, 0.0f, 1.0f);

            // With interpolation on, new points are chosen while 10% of the segment is still left
            // (0.5 s of 5 s); without it, only once the timer reaches zero.
            if (this.remainSeconds <= inverseFreq * interpolationRate)
            {
                // 보간에 사용할 포인트 갱신
                Vector3 curPos = nextDests.Any() ? this.interpolation(t) : this.org;

                nextDests.Clear();
                // 보간을 부드럽게 시작하기 위해, 보간을 위한 첫 시작은 현재 위치
                nextDests.Add(curPos);

                for (int i = 0; i < intCount; i++)
                {
                    nextDests.Add(this.org + GetNextRandomPosition());
                }

                // 보간할 방식 선정
                if (!this.useInterpolation)
                {
                    // The lambda reads nextDests when it runs, so it always uses the list's
                    // current first two entries.
                    this.interpolation = (x) => Vector3.Lerp(nextDests[0], nextDests[1], x);
                }
                else
                {
                    this.interpolation = CubicInterpolation.Monotone(nextDests);
                }

                this.cachedTransform.localPosition = nextDests.First();
                this.remainSeconds = inverseFreq;
            }
            else
            {
                // 보간
                this.cachedTransform.localPosition = this.interpolation(t);
            }
        }
    }
}
