/*
 * SayLeader queues a shot that shows a leader speech bubble with the given bubble type, target and
 * duration; HideLeaderSpeechBubble queues a shot that hides the bubble for SpeechTarget.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class SayLeader : TakeBase
	{
		[JsonProperty]
		public SpeechBubbleType SpeechBubbleType;

		[JsonProperty]
		public float Duration;

		[JsonProperty]
		public DuelScene.Leader.SpeechTarget SpeechTarget;

		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				// Text is passed as a function, so the translation runs only when, and each time,
				// the dialogue invokes it, rather than when the shot starts.
				dialogue.SayLeader(() => GetTranslatedText(Text.LocalizeKey, controller.GetUserName()), SpeechBubbleType, SpeechTarget, Duration);
			});
		}

		public override LocalizableText[] GetLocalizables()
		{
			return new LocalizableText[1] { Text };
		}
	}
	public class HideLeaderSpeechBubble : TakeBase
	{
		[JsonProperty]
		public DuelScene.Leader.SpeechTarget SpeechTarget;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				dialogue.HideLeaderSpeechBubble(SpeechTarget);
			});
		}
	}
}
