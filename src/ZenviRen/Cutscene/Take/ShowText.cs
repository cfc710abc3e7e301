/*
 * Queues a shot that shows Text, translated with the controller's user name when it plays,
 * followed by a hold; Text is also the take's only localizable entry.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ShowText : TakeBase
	{
		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				dialogue.ShowText(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()));
			});
			controller.AddHold();
		}

		public override LocalizableText[] GetLocalizables()
		{
			return new LocalizableText[1] { Text };
		}
	}
}
