/*
 * Three takes drive an objective display by dispatching SetObjectiveControllerMessage. Each parses
 * Type into an ObjectiveControllerType while shots are built, and a failed parse logs a warning
 * and adds no shot. SetObjective shows or hides according to IsShow and sends translated text.
 * ShowObjective always shows. HideObjective sends only the type with IsShow false.
 */
using EvtaRel;
using ZenviRen.Presentation;
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class SetObjective : TakeBase
	{
		[JsonProperty]
		public string Type;

		[JsonProperty]
		public bool IsShow = true;

		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			// The code treats a null result as a failed parse; ignoreCase false means the name
			// must match the member's casing.
			object obj = EnumEx.Parse(typeof(ObjectiveControllerType), Type, ignoreCase: false);
			if (obj == null)
			{
				UnityEngine.Debug.LogWarning("잘못된 ObjectiveControllerType 입니다. : " + Type);
				return;
			}
			// Parsed once here and captured by the shot, so changes to Type after shots are built
			// never reach the message.
			ObjectiveControllerType objectiveType = (ObjectiveControllerType)obj;
			controller.AddShot(delegate
			{
				new SetObjectiveControllerMessage
				{
					// Both the raw key and its translation are sent; the translation runs when the
					// shot plays, using the controller's user name.
					Type = objectiveType,
					TextKey = Text.LocalizeKey,
					Text = GetTranslatedText(Text.LocalizeKey, controller.GetUserName()),
					IsShow = IsShow
				}.Dispatch();
			});
		}

		public override LocalizableText[] GetLocalizables()
		{
			return new LocalizableText[1] { Text };
		}
	}
	public class ShowObjective : TakeBase
	{
		[JsonProperty]
		public string Type;

		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			object obj = EnumEx.Parse(typeof(ObjectiveControllerType), Type, ignoreCase: false);
			if (obj == null)
			{
				UnityEngine.Debug.LogWarning("ShowObjective - 잘못된 ObjectiveControllerType 입니다. : " + Type);
				return;
			}
			ObjectiveControllerType objectiveType = (ObjectiveControllerType)obj;
			controller.AddShot(delegate
			{
				new SetObjectiveControllerMessage
				{
					Type = objectiveType,
					TextKey = Text.LocalizeKey,
					Text = GetTranslatedText(Text.LocalizeKey, controller.GetUserName()),
					IsShow = true
				}.Dispatch();
			});
		}

		public override LocalizableText[] GetLocalizables()
		{
			return new LocalizableText[1] { Text };
		}
	}
	public class HideObjective : TakeBase
	{
		[JsonProperty]
		public string Type;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			object obj = EnumEx.Parse(typeof(ObjectiveControllerType), Type, ignoreCase: false);
			if (obj == null)
			{
				UnityEngine.Debug.LogWarning("HideObjective - 잘못된 ObjectiveControllerType 입니다. : " + Type);
				return;
			}
			ObjectiveControllerType objectiveType = (ObjectiveControllerType)obj;
			controller.AddShot(delegate
			{
				// Only Type and IsShow are set; TextKey and Text keep their defaults.
				new SetObjectiveControllerMessage
				{
					Type = objectiveType,
					IsShow = false
				}.Dispatch();
			});
		}
	}
}
