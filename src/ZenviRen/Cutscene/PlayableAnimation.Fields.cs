/*
 * Keeps the serialized clip, its PlayableGraph, a time scale starting at 1, and the whenComplete
 * field.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Cutscene
{
    public partial class PlayableAnimation
    {
        [SerializeField] AnimationClip clip;

        PlayableGraph playableGraph;
        float timeScale = 1f;
        LingeredUpdate whenComplete;
    }
}
