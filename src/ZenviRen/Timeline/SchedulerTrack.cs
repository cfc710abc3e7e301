/*
 * Track that owns one SchedulerContext per track asset and connects it to timeline playback. Its
 * mixer registers the context in Handlers when the graph starts, unregisters it when the graph
 * stops, and advances it by each frame's delta time. CombatShotBehaviour clips add shots to the
 * context and clear it when they pause.
 */
using ZenviRen.Presentation;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    public class SchedulerTrack : TrackAsset
    {
        private SchedulerContext schedulerContext = new SchedulerContext();

        public void AddShot(IPresentationShot shot)
        {
            schedulerContext.AddShot(shot);
        }

        public void RegisterScheduler()
        {
            Handlers.Add(this.schedulerContext);
        }

        public void UnregisterScheduler()
        {
            Handlers.Remove(this.schedulerContext);
        }

        public void UpdateScheduler(float deltaTime)
        {
            this.schedulerContext.Update(deltaTime);
        }

        public void ClearScheduler()
        {
            this.schedulerContext.Clear();
        }

        protected override Playable CreatePlayable(PlayableGraph graph, GameObject go, TimelineClip clip)
        {
            // Only clip assets that implement ISchedulerTrackPlayable are built; any other asset
            // yields Playable.Null.
            var playable = clip.asset as ISchedulerTrackPlayable;
            if (playable == null)
                return Playable.Null;

            var clipPlayable = playable.CreatePlayable(graph, this);
            if (clipPlayable.IsValid())
            {
                // Curves and time scale are applied only to a valid playable. A Playable.Null
                // result is returned unchanged.
                clipPlayable.SetAnimatedProperties(clip.curves);
                clipPlayable.SetSpeed(clip.timeScale);
            }

            return clipPlayable;
        }

        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            var scriptPlayable = ScriptPlayable<SchedulerTrackMixerBehaviour>.Create(graph, inputCount);
            var behaviour = scriptPlayable.GetBehaviour();
            behaviour.Initialize(this);

            return scriptPlayable;
        }
    }
}
