/*
 * Queues a shot that hides the dialogue text, then adds a hold after it.
 */
namespace ZenviRen.Cutscene.Take
{
	public class HideText : TakeBase
	{
		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				dialogue.HideText();
			});
			controller.AddHold();
		}
	}
}
