/*
 * Clip asset for ActionTrack. ScriptPlayable.Create clones the serialized Behaviour template into
 * the graph, and the clone is initialized with the graph's owner object before any frame is
 * processed.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    public class ActionPlayable : PlayableAsset, ITimelineClipAsset
    {
        public ActionBehaviour Behaviour = new ActionBehaviour();

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var scriptPlayable = ScriptPlayable<ActionBehaviour>.Create(graph, Behaviour);
            var behaviour = scriptPlayable.GetBehaviour();
            behaviour.Initialize(go);

            return scriptPlayable;
        }
    }
}
