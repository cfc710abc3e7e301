/*
 * Queues a shot that passes the Characters map to the dialogue's ChangeBoxImage when it plays.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ChangeImage : TakeBase
	{
		[JsonProperty]
		public Dictionary<string, string> Characters;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				dialogue.ChangeBoxImage(Characters);
			});
		}
	}
}
