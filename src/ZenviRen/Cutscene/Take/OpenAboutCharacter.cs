/*
 * Queues a shot that locks the cutscene and opens the about-character popup for CharacterName,
 * freeing the lock when the popup closes; reset dispatches a close message.
 */
using static ZenviRen.UI.Modal.ModalModule;
using Newtonsoft.Json;
using UnityEngine.Events;

namespace ZenviRen.Cutscene.Take
{
	public class OpenAboutCharacter : TakeBase
	{
		[JsonProperty]
		public string CharacterName;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(Set, Reset);
		}

		private void Set()
		{
			// Same key string as the Free call in OnCloseAction; the two must stay identical.
			CutsceneController.Lock("Take.OpenAboutCharacter");
			new ZenviRen.UI.Modal.ModalModule.OpenAboutCharacter
			{
				CardName = CharacterName,
				HideSpeechBubble = true,
				OnCloseAction = delegate
				{
					CutsceneController.Free("Take.OpenAboutCharacter");
				},
				IsRelativeCardPopup = true
			}.Dispatch();
		}

		private void Reset()
		{
			new CloseAboutCharacter().Dispatch();
		}
	}
}
