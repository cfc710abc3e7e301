/*
 * Base clip asset for generated animations. Subclasses override CreatePlayable; this version
 * returns a default Playable handle, which is not valid.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    public class GeneratedAnimationPlayable : PlayableAsset, ITimelineClipAsset
    {
        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return new Playable();
        }
    }
}
