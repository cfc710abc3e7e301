/*
 * Queues one shot that switches the background image by dispatching a ChangeBackGroundImgMessage
 * with BackgroundName; the reset callback dispatches the identical message.
 */
using ZenviRen.Presentation;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ChangeBackground : TakeBase
	{
		[JsonProperty]
		public string BackgroundName;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(Set, Reset);
		}

		private void Set()
		{
			new ChangeBackGroundImgMessage
			{
				BgName = BackgroundName
			}.Dispatch();
		}

		private void Reset()
		{
			new ChangeBackGroundImgMessage
			{
				BgName = BackgroundName
			}.Dispatch();
		}
	}
}
