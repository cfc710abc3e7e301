/*
 * Clip asset that holds position-shake settings. CreatePlayable clones the Behaviour template and
 * passes the owner and this asset to the clone, which reads Strength, Vibrato, Randomness,
 * snapping and fade-out when it fires.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public class ShakeAnimationPlayable : GeneratedAnimationPlayable
    {
        public ShakeAnimationBehaviour Behaviour = new ShakeAnimationBehaviour();

        public Vector3 Strength = Vector3.zero;
        public int Vibrato = 10;
        public float Randomness = 90;
        public bool IsSnapping = false;
        public bool IsFadeOut = true;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var scriptPlayable = ScriptPlayable<ShakeAnimationBehaviour>.Create(graph, Behaviour);
            var behaviour = scriptPlayable.GetBehaviour();
            behaviour.Initialize(owner, this);

            return scriptPlayable;
        }
    }
}
