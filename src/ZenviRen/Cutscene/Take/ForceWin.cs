/*
 * Adds a forced-win step to the controller instead of a shot, passing NoRewards through.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ForceWin : TakeBase
	{
		[JsonProperty]
		public bool NoRewards;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddForceWin(NoRewards);
		}
	}
}
