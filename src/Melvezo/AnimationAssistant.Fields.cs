using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    public partial class AnimationAssistant
    {
        static Dictionary<string, SoundEvent> soundEvents;
        static Dictionary<string, FXEvent> fxEvents;

        static EventHappened eventHappenedMsg;
        static SoundHappened soundHappenedMsg;
        static SoundStopHappened soundStopHappenedMsg;
        static BGMHappened bgmHappenedMsg;
        static BGMStopHappened bgmStopHappenedMsg;
        static BGMNextHappened bgmNextHappenedMsg;
        static SoundQuery soundQuery;
        static FXHappened fxHappenedMsg;
        static FXQuery fxQuery;

        /// <summary>
        /// Keys an event's filters must all be among for it to play; also passed to the queries.
        /// </summary>
        public Dictionary<string, string> Conditions;
        /// <summary>
        /// Sound and BGM events are played here rather than dispatched.
        /// </summary>
        public bool ProcessSoundEvent;
        public bool ProcessFXEvent;
        public bool DoNotDispatchProcessedFXEvent;
        /// <summary>
        /// The sound (or FX) name is first asked of a SoundQuery (FXQuery) handler.
        /// </summary>
        public bool QuerySoundEvent;
        public bool QueryFXEvent;
        public bool LogSoundEvent;
        public bool LogFXEvent;

        Transform tr;

        public partial class EventBase
        {
            public AnimationEvent Event;
            public GameObject GameObj;
        }

        public partial class SoundHappened
        {
            public SoundEvent SoundEvent;
        }

        public partial class FXHappened
        {
            public FXEvent FxEvent;
        }

        public partial class SoundEvent
        {
            public string RawData;
            public string SoundName;
            public List<string> Filters;
        }

        public partial class FXEvent
        {
            public string RawData;
            public string FxName;
            /// <summary>
            /// The child object the FX plays at.
            /// </summary>
            public string Child;
            public List<string> Filters;
        }
    }
}
