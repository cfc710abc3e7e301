/*
 * Queues a shot that changes the player's or opponent's battlefield leader to LeaderName with a
 * translated description, working only with a BattlefieldDialogue.
 */
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ChangeBattlefieldLeader : TakeBase
	{
		[JsonProperty]
		public bool IsOpponent;

		[JsonProperty]
		public string LeaderName;

		[JsonProperty]
		public LocalizableText LeaderDesc = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			// Hard cast: any other dialogue type throws InvalidCastException here, while shots are
			// being built.
			CreateShots(controller, (BattlefieldDialogue)dialogue);
		}

		private void CreateShots(CutsceneController controller, BattlefieldDialogue dialogue)
		{
			controller.AddShot(delegate
			{
				string text = string.Empty;
				// A null or empty key leaves the description as an empty string instead of
				// translating.
				if (!LeaderDesc.LocalizeKey.IsNullOrEmpty())
				{
					text = GetTranslatedText(LeaderDesc.LocalizeKey, controller.GetUserName());
				}
				dialogue.ChangeBattlefieldLeader(IsOpponent, LeaderName, text);
			});
		}

		public override LocalizableText[] GetLocalizables()
		{
			return new LocalizableText[1] { LeaderDesc };
		}
	}
}
