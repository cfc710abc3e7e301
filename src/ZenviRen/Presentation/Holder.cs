using System.Collections.Generic;
using DG.Tweening;
using Melvezo;
using UnityEngine;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Keeps the presentation's running tweens, particles and other holderables in one place.
    /// Finished tweens and holderables are dropped as new ones come in. While registered, the
    /// presentation's time messages reach them all: a time jump moves each on by its seconds, a
    /// time scale sets how fast each runs, the ones added later included.
    /// </summary>
    public static class Holder
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static readonly List<ParticleSystem> particles = new List<ParticleSystem>();
        private static readonly List<IHolderable> holderables = new List<IHolderable>();
        private static readonly TimeListener LISTENER = new TimeListener();
        private static float timeScale = 1.0f;

        private class TimeListener
        {
            [Handler]
            private void OnTimeJump(PresentationTimeJumpMessage msg)
            {
                JumpTime(msg.JumpSeconds);
            }

            [Handler]
            private void OnChangeTimeScale(PresentationChangeTimeScaleMessage msg)
            {
                SetTimeScale(msg.TimeScale);
            }
        }

        public static void Register()
        {
            Handlers.Add(LISTENER);
        }

        /// <summary>
        /// Stops listening and forgets what it holds, which goes with its scene; the time scale is
        /// back to 1.
        /// </summary>
        public static void Unregister()
        {
            Handlers.Remove(LISTENER);
            tweens.Clear();
            particles.Clear();
            holderables.Clear();
            timeScale = 1.0f;
        }

        /// <summary>
        /// Each one runs on its own clock; the frame only drops the finished and the destroyed.
        /// </summary>
        public static void Update(float deltaSeconds)
        {
            tweens.RemoveAll(t => !t.IsActive());
            particles.RemoveAll(p => p == null);
            holderables.RemoveAll(h => IsGone(h) || h.IsComplete());
        }

        public static void Add(Tween tween)
        {
            tweens.RemoveAll(t => !t.IsActive());
            tweens.Add(tween);
            if (timeScale != 1.0f && tween != null)
            {
                tween.timeScale = timeScale;
            }
        }

        public static void Add(IHolderable holderable)
        {
            holderables.RemoveAll(h => IsGone(h) || h.IsComplete());
            holderables.Add(holderable);
            if (timeScale != 1.0f && holderable != null)
            {
                holderable.SetTimeScale(timeScale);
            }
        }

        public static void Add(ParticleSystem particle)
        {
            particles.Add(particle);
            if (timeScale != 1.0f && particle != null)
            {
                var main = particle.main;
                main.simulationSpeed = timeScale;
            }
        }

        public static void Remove(ParticleSystem particle)
        {
            particles.Remove(particle);
        }

        public static void Remove(IHolderable holderable)
        {
            holderables.Remove(holderable);
        }

        private static void JumpTime(float seconds)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.IsActive())
                {
                    tween.Goto(tween.Elapsed() + seconds, tween.IsPlaying());
                }
            }

            foreach (var particle in particles.ToArray())
            {
                if (particle == null)
                {
                    continue;
                }

                // Simulate leaves the system paused, so one that was playing plays on. Like the
                // effects' own jump, the seconds are divided by the simulation speed.
                bool wasPlaying = particle.isPlaying;
                particle.Simulate(seconds / particle.main.simulationSpeed, false, false, true);
                if (wasPlaying)
                {
                    particle.Play(false);
                }
            }

            foreach (var holderable in holderables.ToArray())
            {
                if (!IsGone(holderable) && !holderable.IsComplete())
                {
                    holderable.JumpTime(seconds);
                }
            }
        }

        private static void SetTimeScale(float scale)
        {
            timeScale = scale;

            foreach (var tween in tweens)
            {
                if (tween.IsActive())
                {
                    tween.timeScale = scale;
                }
            }

            foreach (var particle in particles)
            {
                if (particle != null)
                {
                    var main = particle.main;
                    main.simulationSpeed = scale;
                }
            }

            foreach (var holderable in holderables)
            {
                if (!IsGone(holderable))
                {
                    holderable.SetTimeScale(scale);
                }
            }
        }

        /// <summary>
        /// A holderable that is a component destroyed with its object.
        /// </summary>
        private static bool IsGone(IHolderable holderable)
        {
            var obj = holderable as Object;
            return ReferenceEquals(holderable, null) || (!ReferenceEquals(obj, null) && obj == null);
        }
    }
}
