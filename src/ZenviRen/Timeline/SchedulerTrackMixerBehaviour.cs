/*
 * Mixer for SchedulerTrack that ties the track's scheduler to the graph's lifetime. The scheduler
 * is registered on graph start, unregistered on stop, and updated on every processed frame with
 * that frame's delta time. Initialize must set the track first.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public class SchedulerTrackMixerBehaviour : PlayableBehaviour
    {
        private SchedulerTrack track;

        public void Initialize(SchedulerTrack track_)
        {
            this.track = track_;
        }

        public override void OnGraphStart(Playable playable)
        {
            this.track.RegisterScheduler();
        }

        public override void OnGraphStop(Playable playable)
        {
            this.track.UnregisterScheduler();
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            this.track.UpdateScheduler(info.deltaTime);
        }
    }
}
