/*
 * Clip asset for a rotation shake. Its public fields hold the tween settings. CreatePlayable
 * clones the Behaviour template into a script playable and hands it the owner and this asset, so
 * the behaviour can read those fields later.
 */
using ZenviRen.Timeline;
using UnityEngine;
using UnityEngine.Playables;

public class ShakeRotationPlayable : GeneratedAnimationPlayable
{
    public ShakeRotationBehaviour Behaviour = new ShakeRotationBehaviour();

    public Vector3 Strength = Vector3.zero;
    public int Vibrato = 10;
    public float Randomness = 90;
    public bool IsFadeOut = true;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var scriptPlayable = ScriptPlayable<ShakeRotationBehaviour>.Create(graph, Behaviour);
        var behaviour = scriptPlayable.GetBehaviour();
        behaviour.Initialize(owner, this);

        return scriptPlayable;
    }
}
