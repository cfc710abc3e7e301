/*
 * Queues one fade-out shot and reports the take as not skippable.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class FadeOut : TakeBase
    {
        [JsonProperty]
        public string Color = "#000000";
        [JsonProperty]
        public float Alpha = 1f;
        [JsonProperty]
        public bool IsTransition;
        [JsonProperty]
        public bool PlayParallel;
        [JsonProperty]
        public bool UseCustom;
        [JsonProperty]
        public float CustomDuration = 1f;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // ignore COLOR value to use default value.
            if (!UseCustom)
            {
                // This overwrites the deserialized field itself, so after CreateShots runs, Color
                // stays black unless UseCustom is set.
                Color = "#000000";
            }

            controller.AddShot(() =>
            {
                // Without UseCustom the duration comes from the shared presentation data; with it,
                // CustomDuration (default 1) is used.
                dialogue.FadeOut(Color, !UseCustom ? ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.FadeOutDuration : CustomDuration, Alpha, IsTransition, PlayParallel);
            });
        }

        /// <summary>
        /// Returns false whatever the settings, so this take is never reported as skippable.
        /// </summary>
        public override bool IsSkippable()
        {
            return false;
        }
    }
}
