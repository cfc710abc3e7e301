/*
 * On a battlefield dialogue, queues a shot calling FinalBlowLeader with isMyAttack, followed by a
 * hold; other dialogue types get nothing.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class FinalBlowLeader : TakeBase
	{
		[JsonProperty]
		public bool isMyAttack;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			if (dialogue is BattlefieldDialogue)
			{
				BattlefieldDialogue battlefieldDialogue = (BattlefieldDialogue)dialogue;
				controller.AddShot(delegate
				{
					battlefieldDialogue.FinalBlowLeader(isMyAttack);
				});
				controller.AddHold();
			}
		}
	}
}
