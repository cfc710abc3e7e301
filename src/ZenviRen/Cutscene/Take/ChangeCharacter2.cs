/*
 * Performs the same character swap for one pair, building a one-entry map from BeforeCharacterName
 * to AfterCharacterName when the shot plays.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ChangeCharacter2 : TakeBase
	{
		[JsonProperty]
		public string BeforeCharacterName;

		[JsonProperty]
		public string AfterCharacterName;

		[JsonProperty]
		public string EffectName;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				// A null BeforeCharacterName makes Add throw ArgumentNullException at that moment.
				dictionary.Add(BeforeCharacterName, AfterCharacterName);
				dialogue.ChangeBoxCharacter(dictionary, EffectName);
			});
		}
	}
}
