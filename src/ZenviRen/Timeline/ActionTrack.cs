/*
 * Timeline track whose clips are ActionPlayable assets, shown in a red tint.
 */
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackClipType(typeof(ActionPlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    [TrackColor(1.0f, .35f, .37f)]
    public class ActionTrack : TrackAsset
    {
    }
}
