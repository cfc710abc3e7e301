/*
 * Timeline track whose clips are PausePlayable assets, shown in yellow.
 */
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackClipType(typeof(PausePlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    [TrackColor(1.0f, .79f, .0f)]
    public class PauseTrack : TrackAsset
    {
    }
}
