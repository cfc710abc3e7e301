/*
 * Track that accepts three shake clip assets: position, rotation, and combined position plus
 * rotation.
 */
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackClipType(typeof(ShakeAnimationPlayable))]
    [TrackClipType(typeof(ShakeRotationPlayable))]
    [TrackClipType(typeof(ShakePosRotPlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    [TrackColor(1.0f, .35f, .37f)]
    public class GeneratedAnimationTrack : TrackAsset
    {
    }
}
