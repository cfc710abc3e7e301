/*
 * Queues shots that play visual effects through the dialogue. Effect plays a scene effect and uses
 * the camera variant when HasCamera is set. EffectInBox plays an effect inside a speaker's
 * character box. Each take queues exactly one shot, and EffectInBox adds a hold after it when its
 * WaitingTime is zero.
 */
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
    public class Effect : TakeBase
    {
        [JsonProperty]
        public string EffectPath;
        [JsonProperty]
        public float Delay;
        [JsonProperty]
        public bool IsTransition;
        [JsonProperty]
        public bool HasCamera;
        [JsonProperty]
        public bool WaitDuringPlay = true;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // The camera call takes no IsTransition argument, so IsTransition has no effect when
            // HasCamera is true.
            if (HasCamera)
            {
                controller.AddShot(() => { dialogue.PlayEffectWithCamera(EffectPath, WaitDuringPlay, Delay); });
            }
            else
            {
                controller.AddShot(() => { dialogue.PlayEffect(EffectPath, WaitDuringPlay, Delay, IsTransition); });
            }
        }
    }

    public class EffectInBox : TakeBase
    {
        [JsonProperty]
        public string Speaker;
        [JsonProperty]
        public string EffectPath;
        [JsonProperty]
        public CharacterBox.EffectParent EffectParent;
        [JsonProperty]
        public PointF EffectPosition;
        [JsonProperty]
        public float WaitingTime;
        [JsonProperty]
        public float Delay;
        [JsonProperty]
        public bool MuteTaggedSound = true;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // EffectPosition is converted to Vector2 inside the closure, so the value used is the
            // one the field holds when the shot runs.
            controller.AddShot(() => { dialogue.PlayEffectInBox(Speaker, EffectPath, EffectParent, (Vector2)EffectPosition, WaitingTime, Delay, MuteTaggedSound); });

            // A WaitingTime of about zero adds a hold after the shot, and any other value adds
            // none. For example, 0 adds a hold and 1.5 does not.
            if (Melvezo.FloatExtMethod.Approximately(WaitingTime, 0))
            {
                controller.AddHold();
            }
        }
    }
}
