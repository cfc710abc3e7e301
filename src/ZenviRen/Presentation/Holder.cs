using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Keeps the presentation's running tweens, particles and other holderables in one place.
    /// Finished tweens and holderables are dropped as new ones come in.
    /// </summary>
    public static class Holder
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static readonly List<ParticleSystem> particles = new List<ParticleSystem>();
        private static readonly List<IHolderable> holderables = new List<IHolderable>();

        public static void Add(Tween tween)
        {
            tweens.RemoveAll(t => !t.IsActive());
            tweens.Add(tween);
        }

        public static void Add(IHolderable holderable)
        {
            holderables.RemoveAll(h => h.IsComplete());
            holderables.Add(holderable);
        }

        public static void Add(ParticleSystem particle)
        {
            particles.Add(particle);
        }

        public static void Remove(ParticleSystem particle)
        {
            particles.Remove(particle);
        }
    }
}
