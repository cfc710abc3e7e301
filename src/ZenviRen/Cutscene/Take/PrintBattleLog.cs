/*
 * Queues a shot that translates Text with the controller's user name and writes the result to the
 * dialogue's battle log; GetLocalizables returns Text as its only entry.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class PrintBattleLog : TakeBase
	{
		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				dialogue.PrintBattleLog(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()));
			});
		}

		public override LocalizableText[] GetLocalizables()
		{
			return new LocalizableText[1] { Text };
		}
	}
}
