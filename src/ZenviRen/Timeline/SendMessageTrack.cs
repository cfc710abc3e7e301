/*
 * Timeline track whose clips are SendMessagePlayable assets, shown in a light blue tint.
 */
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackClipType(typeof(SendMessagePlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    [TrackColor(0.7f, 0.92f, 0.97f)]
    public class SendMessageTrack : TrackAsset
    {
    }
}
