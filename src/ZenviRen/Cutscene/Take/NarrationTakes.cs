/*
 * Two takes for the dialogue's narration: ShowNarration translates Text, shows it at Location in
 * Color and then adds a hold, while HideNarration queues a shot that hides it.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ShowNarration : TakeBase
	{
		[JsonProperty]
		public string Location;

		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		/// <summary>
		/// Passed to the dialogue as is, and "yellow" when the JSON omits it.
		/// </summary>
		[JsonProperty]
		public string Color = "yellow";

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				dialogue.ShowNarration(Location, GetTranslatedText(Text.LocalizeKey, controller.GetUserName()), Color);
			});
			controller.AddHold();
		}

		/// <summary>
		/// Returns Text as this take's only localizable entry.
		/// </summary>
		public override LocalizableText[] GetLocalizables()
		{
			return new LocalizableText[1] { Text };
		}
	}
	public class HideNarration : TakeBase
	{
		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				dialogue.HideNarration();
			});
		}
	}
}
