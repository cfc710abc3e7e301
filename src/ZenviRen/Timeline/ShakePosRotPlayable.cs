/*
 * Clip asset with separate position and rotation shake settings. CreatePlayable clones the
 * Behaviour template and hands it the owner and this asset, from which it reads both groups.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public class ShakePosRotPlayable : GeneratedAnimationPlayable
    {
        public ShakePosRotBehaviour Behaviour = new ShakePosRotBehaviour();

        public Vector3 PosStrength = Vector3.zero;
        public int PosVibrato = 10;
        public float PosRandomness = 90;
        public bool IsPosSnapping = false;
        public bool IsPosFadeOut = true;

        /// <summary>
        /// Rotation settings. This group has no snapping option, because the rotation shakes take
        /// none.
        /// </summary>
        public Vector3 RotStrength = Vector3.zero;
        public int RotVibrato = 10;
        public float RotRandomness = 90;
        public bool IsRotFadeOut = true;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var scriptPlayable = ScriptPlayable<ShakePosRotBehaviour>.Create(graph, Behaviour);
            var behaviour = scriptPlayable.GetBehaviour();
            behaviour.Initialize(owner, this);

            return scriptPlayable;
        }
    }
}
