/*
 * Builds one shot that closes the speech bubbles of every character named in a comma-separated
 * list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class CloseSpeechBubble : TakeBase
    {
        [JsonProperty]
        public string Characters;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // Characters is split here without a null check, so it must be set. The list is parsed
            // while shots are built, not when the shot plays, and "A, B,,C" yields A, B and C.
            var characters = Characters.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            var characterList = new List<string>();
            foreach (var item in characters)
            {
                characterList.Add(item.Trim());
            }

            controller.AddShot(() =>
            {
                foreach (var character in characterList)
                {
                    dialogue.CloseSpeechBubble(character);
                }
            });
        }
    }
}
