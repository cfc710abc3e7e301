/*
 * On a battlefield dialogue, queues a shot that shows cardName at level, passing isOpponent and
 * showCardText; other dialogue types get no shot.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ShowCenterCard : TakeBase
	{
		[JsonProperty]
		public bool isOpponent;

		[JsonProperty]
		public string cardName;

		/// <summary>
		/// 1 when the JSON omits it, just as showCardText falls back to true.
		/// </summary>
		[JsonProperty]
		public int level = 1;

		[JsonProperty]
		public bool showCardText = true;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			if (dialogue is BattlefieldDialogue)
			{
				BattlefieldDialogue battlefieldDialogue = (BattlefieldDialogue)dialogue;
				controller.AddShot(delegate
				{
					battlefieldDialogue.ShowCenterCard(isOpponent, cardName, level, showCardText);
				});
			}
		}
	}
}
