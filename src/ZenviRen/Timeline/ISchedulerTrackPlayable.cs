/*
 * Lets a type build a Unity Playable inside a given PlayableGraph for a SchedulerTrack.
 */
using UnityEngine.Playables;

namespace ZenviRen.Timeline {
    public interface ISchedulerTrackPlayable {
        Playable CreatePlayable(PlayableGraph graph, SchedulerTrack track);
    }
}
