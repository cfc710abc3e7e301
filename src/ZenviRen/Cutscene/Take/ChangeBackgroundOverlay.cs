/*
 * Queues a shot that fades the dialogue's background overlay to EndAlpha over Duration, starting
 * from StartAlpha only when CustomStart is set.
 */
using ZenviRen.DuelScene;
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ChangeBackgroundOverlay : TakeBase
	{
		[JsonProperty]
		public bool CustomStart;

		[JsonProperty]
		public float StartAlpha;

		[JsonProperty]
		public float EndAlpha;

		[JsonProperty]
		public float Duration;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				dialogue.ControlBackgroundOverlay(EndAlpha, Duration, CustomStart, StartAlpha);
			}, delegate
			{
				// Reset skips the dialogue and drives the duel scene background directly with a
				// fixed 0.1-second fade to EndAlpha; nothing happens when that module isn't found.
				DuelSceneMainModule duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
				if (duelSceneMainModule != null)
				{
					duelSceneMainModule.Background.ControlOverlay(EndAlpha, 0.1f, false, 0f, null);
				}
			});
		}
	}
}
