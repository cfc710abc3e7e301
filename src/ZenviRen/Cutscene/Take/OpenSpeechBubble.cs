/*
 * Opens speech bubbles from a list of localized speeches. A single speech is split on '|' into
 * several shots shown one after another. Several speeches open together in one shot. Each shot
 * pairs its open action with a skip action that finishes the text animation for the same speakers.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class OpenSpeechBubble : TakeBase
    {
        [JsonProperty]
        public List<Speech> Speeches;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // Any count other than one, including zero, takes the multi-speaker path; an empty
            // list then queues one shot that opens nothing.
            if (Speeches.Count == 1)
            {
                CreateSingleSpeaker(controller, dialogue);
            }
            else
            {
                CreateMultipleSpeaker(controller, dialogue);
            }
        }

        private void CreateSingleSpeaker(CutsceneController controller, DialogueBase dialogue)
        {
            var speech = Speeches.First();
            var rawText = GetTranslatedText(speech.LocalizeKey, controller.GetUserName());
            // The text is translated while shots are built. "Hi|Bye" gives two shots, first "Hi"
            // and then "Bye".
            var rawTextLines = rawText.Split('|');

            foreach (var rawTextLine in rawTextLines)
            {
                // Each iteration's closure captures its own rawTextLine, so each shot shows its
                // own line.
                controller.AddShot(() => { dialogue.OpenSpeechBubble(speech.Speaker, rawTextLine); },
                    () => { dialogue.SkipTextAnimation(speech.Speaker); });
            }
        }

        private void CreateMultipleSpeaker(CutsceneController controller, DialogueBase dialogue)
        {
            // Here translation happens inside the shot when it runs, and no '|' splitting is done.
            controller.AddShot(() =>
            {
                foreach (var speech in Speeches)
                {
                    dialogue.OpenSpeechBubble(speech.Speaker,
                        GetTranslatedText(speech.LocalizeKey, controller.GetUserName()));
                }
            }, () =>
            {
                foreach (var speech in Speeches)
                {
                    dialogue.SkipTextAnimation(speech.Speaker);
                }
            });
        }

        /// <summary>
        /// Returns the speeches themselves as LocalizableText, one entry per speech in list order.
        /// </summary>
        public override LocalizableText[] GetLocalizables()
        {
            var localizables = new LocalizableText[Speeches.Count];
            for (var i = 0; i < Speeches.Count; i++)
            {
                localizables[i] = Speeches[i];
            }

            return localizables;
        }
    }
}
