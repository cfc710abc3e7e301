/*
 * Timeline track whose clips are SectionPlayable assets, shown in grey.
 */
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackClipType(typeof(SectionPlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    [TrackColor(0.5f, 0.5f, 0.5f)]
    public class SectionTrack : TrackAsset
    {
    }
}
