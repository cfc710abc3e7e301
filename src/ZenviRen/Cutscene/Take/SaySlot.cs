/*
 * Cutscene take that makes a slot's speech bubble say a localized line. Translation happens inside
 * the shot, so the player's name is read when the shot plays and not when shots are built. Bubble
 * type, slot and duration are then passed to the dialogue.
 */
using EvtaRel;

namespace ZenviRen.Cutscene.Take
{
    public class SaySlot : TakeBase
    {
        [Newtonsoft.Json.JsonProperty]
        public SpeechBubbleType SpeechBubbleType;

        [Newtonsoft.Json.JsonProperty]
        public SlotEnum SlotEnum;

        [Newtonsoft.Json.JsonProperty]
        public float Duration;

        [Newtonsoft.Json.JsonProperty]
        public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot( ()=>
            {
                dialogue.SaySlot(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()), SpeechBubbleType, SlotEnum, Duration);
            },null);
        }
        /// <summary>
        /// Returns the one localizable entry this take owns, so callers gathering localizables
        /// reach Text's key.
        /// </summary>
        public override LocalizableText[] GetLocalizables()
        {
            return new LocalizableText[] { Text };
        }
    }
}
