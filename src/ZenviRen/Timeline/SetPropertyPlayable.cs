/*
 * Clip asset for SetPropertyTrack. ScriptPlayable.Create clones the Behaviour with its property
 * name, value range and easing. No Initialize call is needed, because the binding arrives as
 * playerData.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    public class SetPropertyPlayable : PlayableAsset, ITimelineClipAsset
    {
        public SetPropertyBehaviour Behaviour = new SetPropertyBehaviour();

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var scriptPlayable = ScriptPlayable<SetPropertyBehaviour>.Create(graph, Behaviour);

            return scriptPlayable;
        }
    }
}
