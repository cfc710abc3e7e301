/*
 * Popup that titles a special mission chapter's rewards. It starts hidden, and a Show message
 * opens it and sets the title from the chapter's difficulty. Closing it through the background or
 * the close button also dispatches Hide and plays the confirm sound.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
	public class SpecialMissionRewardPopup : BasePopup
	{
		[SceneObject("./Background")] private BackgroundTrigger bgTrigger = null;
		[SceneObject("./TitleText")] private Text titleText = null;
		[SceneObject("./CloseButton")] private Button closeButton = null;

		protected override void Awake()
		{
			base.Awake();

			bgTrigger.AddListener(() =>
			{
				Close();
				new Hide().Dispatch();
				SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
			});

			closeButton.onClick.AddListener(() =>
			{
				Close();
				new Hide().Dispatch();
				SoundModule.PlayUISound(UISound.Confirm, closeButton);
			});

			// Deactivated in Awake, so it stays hidden until the Show handler calls Open.
			gameObject.SetActive(false);
		}

		[Handler]
		private void OnHandler(Show msg)
		{
			Open();
			var stageDifficulty = msg.ChapterData.Difficulty;
			// Normal titles show only the chapter number, and Hard adds the translated difficulty
			// name; any other difficulty leaves the previous title text unchanged.
			switch (stageDifficulty)
			{
			case StageDifficulty.Normal:
				titleText.SetTextTranslator("Text/Popup/SpecialMissionRewardPopup/Title",
					msg.ChapterData.ChapterNumber);
				break;
			case StageDifficulty.Hard:
				// The difficulty's enum name forms the translation key for its label.
				string translationTag = $"Text/Difficulty/{msg.ChapterData.Difficulty.ToString()}";
				string text = LocalizationDataRepository.TranslateText(translationTag);
				titleText.SetTextTranslator("Text/Popup/SpecialMissionRewardPopup/TitleDifficulty",
					msg.ChapterData.ChapterNumber, text);
				break;
			}
		}

		public class Show : MessageBase
		{
			public SpecialMissionChapterData ChapterData;
		}

		public class Hide : MessageBase
		{
		}
	}
}
