/*
 * Queues shots that drive timelines through the dialogue: playing one with or without its camera,
 * and dimming, focusing or continuing the current one. A further take changes the background
 * color. Timeline adds a hold after its shot when WaitingTime is about zero, as EffectInBox does.
 * Every other take here queues one shot.
 */
using ZenviRen.Data;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class Timeline : TakeBase
    {
        [JsonProperty]
        public string TimelinePath;
        [JsonProperty]
        public float WaitingTime;
        [JsonProperty]
        public float Delay;

        [JsonProperty]
        public bool HasCamera;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (HasCamera)
            {
                controller.AddShot(() => { dialogue.PlayTimelineWithCamera(TimelinePath, WaitingTime, Delay); });
            }
            else
            {
                controller.AddShot(() => { dialogue.PlayTimeline(TimelinePath, WaitingTime, Delay); });
            }

            // A WaitingTime of about zero adds a hold after the shot. For example, 0 adds a hold
            // and 2 does not.
            if (Melvezo.FloatExtMethod.Approximately(WaitingTime, 0))
            {
                controller.AddHold();
            }
        }
    }

    public class TimelineDim : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(dialogue.DimTimeline);
        }
    }

    public class TimelineFocus : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(dialogue.FocusTimeline);
        }
    }

    public class TimelineContinue : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(dialogue.ContinueTimeline);
        }
    }

    public class ShowColorBackground : TakeBase
    {
        [JsonProperty]
        public SerializableColor BackgroundColor;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // The serialized color is converted to a Unity Color when the shot runs.
            controller.AddShot(() => { dialogue.ChangeColorBackground((UnityEngine.Color)BackgroundColor); });
        }
    }
}
