/*
 * Queues a shot that hits the character named Target, but only for a WorldmapDialogue; any other
 * dialogue type gets no shot.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class Hit : TakeBase
	{
		[JsonProperty]
		public string Target;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			if (dialogue is WorldmapDialogue)
			{
				WorldmapDialogue worldmapDialogue = (WorldmapDialogue)dialogue;
				controller.AddShot(delegate
				{
					worldmapDialogue.HitCharacter(Target);
				});
			}
		}
	}
}
