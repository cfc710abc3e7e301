/*
 * Clip asset that stores the shot's source and target slots, combat type and leader flag. The
 * standard CreatePlayable returns Playable.Null. SchedulerTrack instead calls the overload that
 * takes the track, which builds a CombatShotBehaviour bound to that track.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using EvtaRel;
using ZenviRen.DuelScene;

namespace ZenviRen.Timeline
{
    public class CombatShotPlayable : PlayableAsset, ITimelineClipAsset, ISchedulerTrackPlayable
    {
        [SerializeField] private SlotEnum sourceSlotEnum;
        [SerializeField] private SlotEnum targetSlotEnum;
        [SerializeField] private CombatDataType combatDataType;
        [SerializeField] private bool isLeaderTarget = false;

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            // Returning Playable.Null leaves the clip without effect unless a SchedulerTrack
            // builds it through the overload below.
            return Playable.Null;
        }

        public Playable CreatePlayable(PlayableGraph graph, SchedulerTrack track)
        {
            var scriptPlayable = ScriptPlayable<CombatShotBehaviour>.Create(graph);
            var behaviour = scriptPlayable.GetBehaviour();
            behaviour.Initialize(track, this.sourceSlotEnum, this.targetSlotEnum, this.combatDataType, this.isLeaderTarget);
            return scriptPlayable;
        }
    }
}
