/*
 * Clip asset for PauseTrack. ScriptPlayable.Create clones the serialized Behaviour template, and
 * the clone is initialized with the graph's owner object before any frame is processed.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    public class PausePlayable : PlayableAsset, ITimelineClipAsset
    {
        public PauseBehaviour Behaviour = new PauseBehaviour();

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var scriptPlayable = ScriptPlayable<PauseBehaviour>.Create(graph, Behaviour);
            var behaviour = scriptPlayable.GetBehaviour();
            behaviour.Initialize(go);

            return scriptPlayable;
        }
    }
}
