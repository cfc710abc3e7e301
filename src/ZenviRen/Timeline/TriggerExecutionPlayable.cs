/*
 * Defines a scheduler-driven timeline track and its clip asset. The clip's serialized source slot,
 * trigger, action and target slots configure a TriggerExecutionBehaviour. The standard
 * CreatePlayable returns Playable.Null, so the playable is built only by the overload that
 * receives the SchedulerTrack, which passes the track along with the settings.
 */
using EvtaRel;
using EvtaRel.Data;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
	[TrackMediaType(TimelineAsset.MediaType.Script)]
	[TrackClipType(typeof(TriggerExecutionPlayable))]
	public class TriggerExecutionTrack : SchedulerTrack
	{
	}

	public class TriggerExecutionPlayable : PlayableAsset, ITimelineClipAsset, ISchedulerTrackPlayable
	{
		[SerializeField] private SlotEnum sourceSlotEnum;
		[SerializeField] private TriggerType triggerType;
		[SerializeField] private ActionType actionType;
		[SerializeField] private List<SlotEnum> targetSlotEnums = new List<SlotEnum>();

		/// <summary>
		/// No clip capabilities are declared: no blending, looping, speed or extrapolation.
		/// </summary>
		public ClipCaps clipCaps { get { return ClipCaps.None; } }

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			return Playable.Null;
		}

		public Playable CreatePlayable(PlayableGraph graph, SchedulerTrack track)
		{
			var playable = ScriptPlayable<TriggerExecutionBehaviour>.Create(graph, 0);
			var behaviour = playable.GetBehaviour();

			behaviour.Initialize(track, sourceSlotEnum, triggerType, actionType, targetSlotEnums);

			return playable;
		}
	}
}
