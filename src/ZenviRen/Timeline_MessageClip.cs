/*
 * A timeline clip dispatches an OnGraphStartMessage through GameSystem.Dispatcher under its
 * configured event name. The message carries the clip duration and the clip's dictionary. Modules
 * receive it through [Handler] methods with that name. CreatePlayable marks each behaviour active
 * and registers it with the owner's PlayableDirectorHelper. ProcessFrame clears the active flag
 * after dispatching, so each behaviour dispatches once until it is set active again.
 */
using System;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using ZenviRen.Presentation;

namespace ZenviRen
{
	/// <summary>
	/// Payload handed to handlers: clip length in seconds and the clip's key/value entries.
	/// </summary>
	public class OnGraphStartMessage : MessageBase
	{
		public float Duration;

		[SerializeField]
		public SerializableDictionary Dictionary;
	}

	[Serializable]
	public class PlayableMessageBehaviour : ZenviRen.Timeline.TimelineScriptObject
	{
		public string EventName;

		[SerializeField]
		public SerializableDictionary Dictionary;

		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			if (!Active)
			{
				return;
			}
			if (EventName.IsNullOrEmpty())
			{
				UnityEngine.Debug.LogError("EventName이 설정되지 않았습니다.");
			}

			Dispatcher dispatcher = GameSystem.Dispatcher;
			OnGraphStartMessage message = new OnGraphStartMessage
			{
				Duration = (float)playable.GetDuration(),
				Dictionary = Dictionary
			};
			dispatcher.Dispatch(null, message, EventName);
			Active = false;
		}
	}

	[global::System.Serializable]
	public class PlayableMessageClip : PlayableAsset, ITimelineClipAsset
	{
		public PlayableMessageBehaviour template = new PlayableMessageBehaviour();

		public global::UnityEngine.Timeline.ClipCaps clipCaps
		{
			get; private set;
		}

		public override global::UnityEngine.Playables.Playable CreatePlayable(global::UnityEngine.Playables.PlayableGraph graph, global::UnityEngine.GameObject owner)
		{
			// Unity's ScriptPlayable.Create clones the template, so the behaviour changed below is
			// that clone, not the serialized template.
			var playable = global::UnityEngine.Playables.ScriptPlayable<global::ZenviRen.PlayableMessageBehaviour>.Create(graph, template);
			var clone = playable.GetBehaviour();

			// Adds a PlayableDirectorHelper to the owner if it has none.
			PlayableDirectorHelper helper = owner.GetOrAddComponent<PlayableDirectorHelper>();
			clone.Director = owner.GetComponent<global::UnityEngine.Playables.PlayableDirector>();
			clone.Active = true;
			helper.AddTimelineObject(clone);

			return playable;
		}
	}
}
