/*
 * Timeline clip asset that holds rotation-shake settings (strength, vibrato, randomness,
 * fade-out). When the graph is built, it wraps the Behaviour template in a ScriptPlayable and
 * hands that behaviour the owner and this asset so it can configure itself.
 */
using System;

using UnityEngine;
using UnityEngine.Playables;
using DG.Tweening;
using ZenviRen.Timeline;

[Serializable]
public class ShakeRotationPlayable : GeneratedAnimationPlayable
{
    public ShakeRotationBehaviour Behaviour = new ShakeRotationBehaviour();

    public Vector3 Strength = Vector3.zero;
    public int Vibrato = 10;
    public float Randomness = 90f;
    public bool IsFadeOut = true;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<ShakeRotationBehaviour>.Create(graph, Behaviour, 0);
        var behaviour = playable.GetBehaviour();

        behaviour.Initialize(owner, this);
        return playable;
    }
}
