/*
 * Scheduler track limited to CombatShotPlayable clips. All of its scheduling is inherited from
 * SchedulerTrack.
 */
using ZenviRen.Presentation;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackClipType(typeof(CombatShotPlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    public class CombatShotTrack : SchedulerTrack
    {
    }
}
