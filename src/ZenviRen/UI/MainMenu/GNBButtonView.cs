/*
 * One bottom main-menu button whose look is driven by a StatusSelector on the same object. Awake
 * sets a localized, upper-cased label and hooks the click. A click broadcasts a UI click event
 * named after the button type, then asks for the red-dot indicator of that type to be rechecked.
 * The owner switches visuals through SetState and ToggleIndicator.
 */
using static ZenviRen.UI.MainMenu.BottomMainMenu;
using ZenviRen.ReddotIndicator;
using ReddotIndicatorMsg = ZenviRen.ReddotMessage.CheckBottomMenuIndicatorMessage;
using ZenviRen.Data;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using static MVUIInputModule;

namespace ZenviRen.UI.MainMenu
{
	public class GNBButtonView : MVUIPartBehaviour
	{
		// 有紅點資訊
		[SceneObject("./")] StatusSelector statusSelector;
		[SceneObject("./")] Button button;
		[SceneObject("./Button/Text")] Text text;

		/// <summary>
		/// Set in the inspector, the type picks the label key and the click name; for example, Shop
		/// gives "MainMenu/Shop".
		/// </summary>
		[SerializeField] ButtonType type;
		public ButtonType Type { get { return type; } }


		#region Unity Events
		protected override void Awake()
		{
			base.Awake();
			InitButton();
		}
		#endregion


		#region Public
		public void SetState(ButtonState state)
		{
			switch (state)
			{
				// Normal applies two selector states in turn, Normal then SelectedOff. Select
				// changes only the selector and leaves interactable as it was.
				case ButtonState.Normal:
					button.interactable = true;
					statusSelector.Set("Normal");
					statusSelector.Set("SelectedOff");
					break;
				case ButtonState.Select:
					statusSelector.Set("Selected");
					break;
				case ButtonState.Back:
					button.interactable = true;
					statusSelector.Set("Back");
					break;
				// Disable blocks input and turns the selected look off.
				case ButtonState.Disable:
					button.interactable = false;
					statusSelector.Set("SelectedOff");
					break;
			}
		}

		public void ToggleIndicator(bool value)
        {
			// The on and off mark state names come from ReddotIndicatorModule.
			statusSelector.Set(value == false ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON);
        }
		#endregion



		#region Click
		private void OnButtonClicked()
		{
			var buttonName = string.Format("MainMenu/{0}", type.ToString());
			new MVUIClick().Dispatch(buttonName);

			//訊息 檢查是否出現小紅點
			IndicatorData iData = type.ConvertBottomButtonTypeToIndicatorData();
			var message = new ReddotIndicatorMsg();
			message.Type = iData;
			message.Dispatch(null);
		}
		#endregion



		#region Private
		private void InitButton()
		{
			// The object's own name is tried first as a translation key; the switch below replaces
			// it for the listed types.
			TextTranslatorEx.SetTextTranslator(text, this.name);
			FontManager.CheckDefaultFont(this.text).text = this.text.text.ToUpper();

			button.onClick.AddListener(OnButtonClicked);

			switch (type)
			{
				case ButtonType.Mission:
					TextTranslatorEx.SetTextTranslator(text, "Text/MainMenu/Button/Name/Home");
					FontManager.CheckDefaultFont(this.text).text = this.text.text.ToUpper();
					break;
				case ButtonType.Battle:
					TextTranslatorEx.SetTextTranslator(text, "Text/MainMenu/Button/Name/Battle");
					FontManager.CheckDefaultFont(this.text).text = this.text.text.ToUpper();
					break;
				case ButtonType.DeckEditor:
					TextTranslatorEx.SetTextTranslator(text, "Text/MainMenu/Button/Name/DeckEditor");
					FontManager.CheckDefaultFont(this.text).text = this.text.text.ToUpper();
					break;
				case ButtonType.Community:
					TextTranslatorEx.SetTextTranslator(text, "Text/MainMenu/Button/Name/Guild");
					FontManager.CheckDefaultFont(this.text).text = this.text.text.ToUpper();
					break;
				// Shop is the only listed case whose translated label is not upper-cased again
				// after its own key is applied.
				case ButtonType.Shop:
					TextTranslatorEx.SetTextTranslator(text, "Text/MainMenu/Button/Name/Shop");
					break;
			}
		}
		#endregion

	}
}
