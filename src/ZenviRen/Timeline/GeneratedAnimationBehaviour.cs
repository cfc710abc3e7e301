/*
 * Base behaviour for generated shake tweens. Initialize stores the owner in Target and keeps the
 * clip asset. IsEntered lets subclasses fire once, until the graph stops and Reset clears the
 * flag.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public partial class GeneratedAnimationBehaviour : PlayableBehaviour
    {
        protected GeneratedAnimationPlayable PlayableData;
        protected bool IsEntered = false;

        public virtual void Initialize(GameObject owner, GeneratedAnimationPlayable playable)
        {
            this.Target = owner;
            this.PlayableData = playable;
        }

        public virtual void Reset()
        {
            IsEntered = false;
        }

        public override void OnGraphStop(Playable playable)
        {
            base.OnGraphStop(playable);
            Reset();
        }
    }
}
