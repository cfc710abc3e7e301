/*
 * Receives the animation events that Unity sends by method name and turns them into sound,
 * background music and effect actions or into messages for registered receivers. ProcessSoundEvent
 * and ProcessFXEvent decide whether an event is handled here or only forwarded through Dispatch.
 * The string parameter of a sound or effect event is split into a name plus filters. The parsed
 * result is cached in static dictionaries shared by every instance, so each distinct string is
 * parsed once per run. Message and query objects are also static singletons, reused for every
 * delivery.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Melvezo {
// [04_Animation]
// 애니메이션이 실행될 때 이를 통지한다.

	[AddComponentMenu("SUF/Assistant/AnimationAssistant")]
	public partial class AnimationAssistant : UnityAssistantBase {
		/// <summary>
		/// The caches and message objects are created once and shared by every instance. Because a
		/// message object is reused, Dispatch fills it before delivery and clears it afterwards.
		/// </summary>
		static AnimationAssistant() {
			soundEvents = new Dictionary<string, SoundEvent>();
			fxEvents = new Dictionary<string, FXEvent>();

			eventHappenedMsg = new EventHappened();
			soundHappenedMsg = new SoundHappened();
			soundStopHappenedMsg = new SoundStopHappened();
			bgmHappenedMsg = new BGMHappened();
			bgmStopHappenedMsg = new BGMStopHappened();
			bgmNextHappenedMsg = new BGMNextHappened();
			soundQuery = new SoundQuery();

			fxHappenedMsg = new FXHappened();
			fxQuery = new FXQuery();
		}

		/// <summary>
		/// Both overloads forward to the generic base helper; the GameObject form passes its
		/// transform as the component.
		/// </summary>
		public static bool SetReceiver(GameObject obj, object receiver) {
			return SetReceiver<AnimationAssistant>(obj.transform, receiver);
		}

		public static bool SetReceiver(Component compo, object receiver) {
			return SetReceiver<AnimationAssistant>(compo, receiver);
		}

	// Operation..................................................................

		public AnimationAssistant() {
			Conditions = new Dictionary<string, string>();
			ProcessSoundEvent = true;
			ProcessFXEvent = true;
			DoNotDispatchProcessedFXEvent = true;
		}

		protected override void Start() {
			base.Start();

			// HandleSound reads tr.position, so it needs Start to have run first.
			tr = transform;
		}
		
		void Event_General(AnimationEvent e) {
			Dispatch(eventHappenedMsg, e);
		}

		/// <summary>
		/// With ProcessSoundEvent off nothing is played. The parsed event is attached to the shared
		/// message, and Dispatch does not clear that field afterwards.
		/// </summary>
		void Event_Sound(AnimationEvent e) {
			if(LogSoundEvent) { LogEvent(e); }
			SoundEvent soundEvent = ParseSoundEvent(e);
			if(soundEvent == null) { return; }

			if(ProcessSoundEvent) {
				HandleSound(e, soundEvent);
			} else {
				soundHappenedMsg.SoundEvent = soundEvent;
				Dispatch(soundHappenedMsg, e);
			}
		}

		void Event_SoundStop(AnimationEvent e) {
			if(LogSoundEvent) { LogEvent(e); }
			if(ProcessSoundEvent) {
				HandleSoundStop(e);
			} else {
				Dispatch(soundStopHappenedMsg, e);
			}
		}

		/// <summary>
		/// The string parameter is used as the playlist name.
		/// </summary>
		void Event_BGM(AnimationEvent e) {
			if(LogSoundEvent) { LogEvent(e); }
			if(ProcessSoundEvent) {
				HandleBGM(e);
			} else {
				Dispatch(bgmHappenedMsg, e);
			}
		}

		void Event_BGMStop(AnimationEvent e) {
			if(LogSoundEvent) { LogEvent(e); }
			if(ProcessSoundEvent) {
				HandleBGMStop(e);
			} else {
				Dispatch(bgmStopHappenedMsg, e);
			}
		}

		void Event_BGMNext(AnimationEvent e) {
			if(LogSoundEvent) { LogEvent(e); }
			if(ProcessSoundEvent) {
				HandleBGMNext(e);
			} else {
				Dispatch(bgmNextHappenedMsg, e);
			}
		}

		/// <summary>
		/// An effect event is dispatched when processing is off, or when it is processed and
		/// DoNotDispatchProcessedFXEvent is false. In that second case it is both played and
		/// forwarded.
		/// </summary>
		void Event_FX(AnimationEvent e) {
			if(LogFXEvent) { LogEvent(e); }
			FXEvent fxEvent = ParseFXEvent(e);
			if(fxEvent == null) { return; }

			if(ProcessFXEvent) {
				HandleFX(e, fxEvent);
				if(DoNotDispatchProcessedFXEvent) { return; }
			}

			fxHappenedMsg.FxEvent = fxEvent;
			Dispatch(fxHappenedMsg, e);
		}

		/// <summary>
		/// Clearing the fields after Deliver stops the shared static message from keeping this
		/// animation event or object between deliveries.
		/// </summary>
		void Dispatch(EventBase baseEvent, AnimationEvent e) {
			baseEvent.Event = e;
			baseEvent.GameObj = gameObject;
			Deliver(baseEvent);
			baseEvent.Event = null;
			baseEvent.GameObj = null;
		}

		/// <summary>
		/// Legacy Animation events fill animationState, while Animator events fill
		/// animatorStateInfo and animatorClipInfo instead, so the branch must match the source.
		/// </summary>
		void LogEvent(AnimationEvent e) {
			if(e.isFiredByLegacy) {
				Debug.Log("AnimationAssistant(" + name + "): " + e.animationState.name + e.stringParameter + " / " + e.floatParameter + " / " + e.intParameter + " / " + e.animationState.clip.name + " / " + e.time);
			} else {
				Debug.Log("AnimationAssistant(" + name + "): " + e.animatorStateInfo.fullPathHash + e.stringParameter + " / " + e.floatParameter + " / " + e.intParameter + " / " + e.animatorClipInfo.clip.name + " / " + e.time);
			}
		}

		/// <summary>
		/// The first word becomes the sound name and the remaining words become filters. For
		/// example, words A, B, C give SoundName A and Filters [B, C]. A string with no words logs
		/// an error and stores a placeholder name. That placeholder is cached too, so the error is
		/// logged once per string.
		/// </summary>
		SoundEvent ParseSoundEvent(AnimationEvent e) {
			string rawData = e.stringParameter;

			// 캐시된 이벤트가 있으면 그대 이를 반환한다.
			SoundEvent soundEvent = soundEvents.GetOrDefault(rawData);
			if(soundEvent != null) { return soundEvent; }

			soundEvent = new SoundEvent();
			soundEvent.RawData = rawData;

			string[] words = rawData.Split(Separator.DOT_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length < 1) {
				Debug.LogError("AnimationAssistant.ParseSoundEvent(): Parse Error: " + name + " / " + rawData);
				soundEvent.SoundName = "ParseError: " + rawData;
			} else {
				soundEvent.SoundName = words[0];
				for(var i = 1; i < words.Length; i++) {
					string filter = words[i];
					soundEvent.Filters.Add(filter);
				}
			}

			// 나중을 위해 캐시에 등록해 둔다.
			soundEvents.Add(soundEvent.RawData, soundEvent);
			return soundEvent;
		}

		/// <summary>
		/// In the query path, when Query returns true the reply names the sound, and an empty reply
		/// plays nothing. When Query returns false the original name plays, and filters are not
		/// consulted. Without querying, every filter must be a key in Conditions, and an event with
		/// no filters always plays.
		/// </summary>
		void HandleSound(AnimationEvent e, SoundEvent soundEvent) {
			if(QuerySoundEvent) {
				soundQuery.Input = soundEvent.SoundName;
				soundQuery.Conditions = Conditions;
				if(soundQuery.Query(null)) {
					if(!soundQuery.Output.IsNullOrEmpty()) {
						MasterAudio.PlaySound3DAtVector3(soundQuery.Output, tr.position);
					}
				} else {
					MasterAudio.PlaySound3DAtVector3(soundQuery.Input, tr.position);
				}
			} else {
				if(!ContainAllFilters(Conditions, soundEvent.Filters)) { return; }
				MasterAudio.PlaySound3DAtVector3(soundEvent.SoundName, tr.position);
			}
		}

		void HandleSoundStop(AnimationEvent e) {
			MasterAudio.StopAllOfSound(e.stringParameter);
		}

		void HandleBGM(AnimationEvent e) {
			MasterAudio.StartPlaylist(e.stringParameter);
		}

		void HandleBGMStop(AnimationEvent e) {
			MasterAudio.StopPlaylist();
		}

		void HandleBGMNext(AnimationEvent e) {
			MasterAudio.TriggerNextPlaylistClip();
		}

		/// <summary>
		/// Mirrors HandleSound, using fxQuery and PlayFX instead of MasterAudio.
		/// </summary>
		void HandleFX(AnimationEvent e, FXEvent fxEvent) {
			if(QueryFXEvent) {
				fxQuery.Input = fxEvent.FxName;
				fxQuery.Conditions = Conditions;
				if(fxQuery.Query(null)) {
					if(!fxQuery.Output.IsNullOrEmpty()) {
						PlayFX(fxQuery.Output, fxEvent);
					}
				} else {
					PlayFX(fxQuery.Input, fxEvent);
				}
			} else {
				if(!ContainAllFilters(Conditions, fxEvent.Filters)) { return; }
				PlayFX(fxEvent.FxName, fxEvent);
			}
		}
		void PlayFX(string fxName, FXEvent fxEvent) {
		}

		/// <summary>
		/// Filters start at the third element here, because the second element is the child name.
		/// For example, A, B, C, D give FxName A, Child B and Filters [C, D]. A two-element string
		/// has a child and no filters.
		/// </summary>
		FXEvent ParseFXEvent(AnimationEvent e) {
			string rawData = e.stringParameter;

			// 캐시된 이벤트가 있으면 그대 이를 반환한다.
			FXEvent fxEvent = fxEvents.GetOrDefault(rawData);
			if(fxEvent != null) { return fxEvent; }

			fxEvent = new FXEvent();
			fxEvent.RawData = rawData;

			string[] elements = rawData.Split(Separator.DOT_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
			if(elements.Length < 1) {
				Debug.LogError("AnimationAssistant.ParseFXEvent(): Parse Error: " + name + " / " + rawData);
				fxEvent.FxName = "ParseError: " + rawData;
			} else {
				fxEvent.FxName = elements[0];
				if(2 <= elements.Length) { fxEvent.Child = elements[1]; }
				for(var i = 2; i < elements.Length; i++) {
					string filter = elements[i];
					fxEvent.Filters.Add(filter);
				}
			}

			// 나중을 위해 캐시에 등록해 둔다.
			fxEvents.Add(fxEvent.RawData, fxEvent);
			return fxEvent;
		}

		/// <summary>
		/// Only keys are checked and values are ignored. An empty filter list returns true.
		/// </summary>
		bool ContainAllFilters(Dictionary<string, string> conditions, List<string> list) {
			for(var i = 0; i < list.Count; i++) {
				string condition = list[i];
				if(!conditions.ContainsKey(condition)) { return false; }
			}
			return true;
		}

	// Inner Classes..............................................................

		public partial class EventBase : MessageBase {
		};
		public class EventHappened : EventBase {};
		public partial class SoundHappened : EventBase {};
		public class SoundStopHappened : EventBase {};
		/// <summary>
		/// HandleSound sets Input and Conditions before each query, and Output carries the reply.
		/// The single instance is reused across all queries.
		/// </summary>
		public class SoundQuery : QueryBase { public string Input; public Dictionary<string, string> Conditions; [QueryReply] public string Output; };
		public class BGMHappened : EventBase {};
		public class BGMStopHappened : EventBase {};
		public class BGMNextHappened : EventBase {};
		public partial class FXHappened : EventBase {};
		public class FXQuery : QueryBase { public string Input; public Dictionary<string, string> Conditions; [QueryReply] public string Output; }

		public partial class SoundEvent {
			/// <summary>
			/// Filters is created here so the parse methods can add to it without a null check.
			/// </summary>
			public SoundEvent() {
				Filters = new List<string>();
			}
		}

		public partial class FXEvent {
			public FXEvent() {
				Filters = new List<string>();
			}
		}
	}
}
