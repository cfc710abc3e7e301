/*
 * Queues a shot that passes the whole Characters map and EffectName to the dialogue's
 * ChangeBoxCharacter when it plays.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ChangeCharacter : TakeBase
	{
		[JsonProperty]
		public Dictionary<string, string> Characters;

		[JsonProperty]
		public string EffectName;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				dialogue.ChangeBoxCharacter(Characters, EffectName);
			});
		}
	}
}
