/*
 * Track whose SetPropertyPlayable clips receive the bound Graphic as playerData each frame.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace ZenviRen.Timeline
{
    [TrackClipType(typeof(SetPropertyPlayable))]
    [TrackBindingType(typeof(Graphic))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    [TrackColor(1.0f, .2f, 1.0f)]
    public class SetPropertyTrack : TrackAsset
    {
    }
}
