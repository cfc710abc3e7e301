/*
 * Hides one set of character boxes and shows another in a single dialogue call. The sets are taken
 * from a Hide and a Show take, or are filled from JSON into the private fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class HideAndShow : TakeBase
    {
        [JsonProperty]
        private List<string> charactersToHide;
        [JsonProperty]
        private Dictionary<string, string> charactersToShow;

        public HideAndShow()
        {
        }

        /// <summary>
        /// Copies the already-parsed collections out of both takes, so the takes themselves are not
        /// kept.
        /// </summary>
        public HideAndShow(Hide hide, Show show)
        {
            charactersToHide = hide.GetCharacters();
            charactersToShow = show.GetCharacters();
        }

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => { dialogue.HideAndShowBox(charactersToHide, charactersToShow); });

            controller.AddShot(() =>
            {
            });
        }
    }
}
