/*
 * Queues a non-skippable fade-in shot; duration and color come from the take when UseCustom is
 * set, otherwise from shared presentation data and black.
 */
using ZenviRen.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
	public class FadeIn : TakeBase
	{
		[JsonProperty]
		public bool PlayParallel;

		[JsonProperty]
		public bool StartBlack;

		[JsonProperty]
		public bool UseCustom;

		[JsonProperty]
		public float CustomDuration = 1f;

		[JsonProperty]
		public string Color = "#000000";

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			if (!UseCustom)
			{
				// Overwrites the field itself, so any Color read from JSON is lost for good when
				// UseCustom is false.
				Color = "#000000";
			}
			// Read while shots are built, not when the shot plays.
			float duration = (UseCustom ? CustomDuration : DB.CutsceneDataRepository.PresentationData.FadeInDuration);
			controller.AddShot(delegate
			{
				dialogue.FadeIn(duration, PlayParallel, StartBlack, Color);
			});
		}

		public override bool IsSkippable()
		{
			return false;
		}
	}
}
