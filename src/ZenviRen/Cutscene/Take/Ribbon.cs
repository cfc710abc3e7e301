/*
 * Shows localized ribbon text. On the worldmap it shows the ribbon, holds and then hides it; on
 * other dialogues it only shows it.
 */
namespace ZenviRen.Cutscene.Take
{
    public class Ribbon : TakeBase
    {
        [Newtonsoft.Json.JsonProperty]
        public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (dialogue is WorldmapDialogue worldmapDialogue)
            {
                controller.AddShot(() =>
                {
                    // Translation runs inside the shot, using the user name available when the
                    // shot plays.
                    worldmapDialogue.ShowRibbon(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()));
                });
                controller.AddHold();
                controller.AddShot(worldmapDialogue.HideRibbon);
            }
            else
            {
                // Any dialogue that is not a worldmap dialogue must be a BattlefieldDialogue,
                // because this cast throws InvalidCastException otherwise.
                var battlefieldDialogue = (BattlefieldDialogue)dialogue;

                controller.AddShot(() =>
                {
                    battlefieldDialogue.ShowRibbon(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()));
                });
            }
        }

        public override LocalizableText[] GetLocalizables()
        {
            return new LocalizableText[] { Text };
        }
    }
}
