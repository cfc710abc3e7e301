/*
 * Pauses the timeline through Helper once per activation, either at the clip's start or after a
 * delayed call lasting the clip's duration. It then clears Active.
 */
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    [System.Serializable]
    public class PauseBehaviour : TimelineScriptObject
    {
        public PauseTimingEnum PauseTiming;

        public enum PauseTimingEnum
        {
            OnStart,
            OnEnd,
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (Active == false)
                return;

            if (Director == null)
                return;

            switch (PauseTiming)
            {
                case PauseTimingEnum.OnStart:
                    Helper.Pause();
                    break;

                case PauseTimingEnum.OnEnd:
                    var time = (float)playable.GetDuration();
                    // The pause is scheduled as a delayed call rather than tracked from clip time.
                    // For example, a 2-second clip schedules Helper.Pause 2 seconds after this
                    // frame.
                    DOVirtualEx.DelayedCallFix(time, Helper.Pause);
                    break;
            }

            Active = false;
        }

    }
}
