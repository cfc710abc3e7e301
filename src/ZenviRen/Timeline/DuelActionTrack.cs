/*
 * Timeline track whose clips are RecruitActionPlayable assets.
 */
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackClipType(typeof(RecruitActionPlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    public class DuelActionTrack : TrackAsset
    {
    }
}
