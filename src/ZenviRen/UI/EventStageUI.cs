/*
 * A full-screen event stage panel that starts hidden and opens when an Initialize message arrives.
 * The handler pushes a back entry that hides the panel and pops the MVStateModule history. It then
 * sets the background, either from a web-loaded cover texture or from the "bg" and "character"
 * sprites in a card asset bundle. Next it fills the title and an availability line, and passes the
 * stage list to the scroll rect. The availability line lists weekdays when fewer than seven are
 * allowed; otherwise it shows a local start–end range with a UTC offset when both times exist, and
 * is hidden if not. InGamePopup2_Confirm closes the panel the same way the back action does.
 */
using ZenviRen.AssetBundle;
using DB = ZenviRen.Data.DB;
using ZenviRen.Localization;
using Melvezo;
using DG.Tweening;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public partial class EventStageUI : MVUIPartBehaviour
	{
		/// <summary>
		/// CoverImage may be null; in that case the background comes from
		/// EventModeData.CoverImagePath.
		/// </summary>
		public class Initialize : MessageBase
		{
			public Data.EventModeStageGroupData EventModeData { get; set;}
			public List<EventStageScrollData> StageScrollDataList { get; set; }
			public Texture2D CoverImage { get; set; }
		}

		[SceneObject("./Background")]
		Image background;
		[SceneObject("./Text_InitializationTime")]
		Text resetTimeText;
		[SceneObject("./Text_Date")]
		Text dateText;
		[SceneObject("./Text_Title")]
		Text titleText;
		[SceneObject("./ScrollRect")]
		MVScrollRect scrollRect;

		protected override void Awake()
		{
			base.Awake();

			// The scroll rect is initialised once, before the panel deactivates itself until the
			// first Initialize.
			scrollRect.Init();
			gameObject.SetActive(false);
		}

		[Handler]
		void Handler(Initialize msg)
		{
			gameObject.SetActive(true);

			new UIHistoryModule.PushHistory
			{
				OnBack = () =>
				{
					gameObject.SetActive(false);
					new MVStateModule.PopHistory().Dispatch();
				},
			}.Dispatch();

			// The character overlay is hidden up front, so the web cover path shows none; the
			// bundle path re-enables it or creates it.
			var charImage = background.gameObject.FindChild("image_character");
			if (charImage != null)
			{
				charImage.SetActive(false);
			}

			Texture2D webLoadedCoverImageTexture2D = msg.CoverImage;
			if(webLoadedCoverImageTexture2D != null)
			{
				// Starts transparent and tweens to white over 0.1 seconds, so the new cover fades
				// in.
				background.color = new Color(0, 0, 0, 0);
				background.DOColor(Color.white, 0.1f);

				// The sprite covers the whole texture with a centred pivot. HideAndDontSave keeps
				// it out of the hierarchy and out of scene saves.
				var sprite = Sprite.Create(webLoadedCoverImageTexture2D, Rect.MinMaxRect(0, 0, webLoadedCoverImageTexture2D.width, webLoadedCoverImageTexture2D.height), Vector2.one * .5f);
				sprite.name = "<web>" + msg.EventModeData.Id;
				sprite.hideFlags = HideFlags.HideAndDontSave;

				// The fitter ratio comes from the sprite's own rect; for example, 1920x1080 gives
				// about 1.78.
				background.GetComponent<AspectRatioFitter>().aspectRatio = sprite.textureRect.width / sprite.textureRect.height;
				background.sprite = sprite;

				
			}
			else
			{
				var memberPath = msg.EventModeData.CoverImagePath;
				var sprite = AssetBundleManager.LoadCardAsset<Sprite>(memberPath, "bg");

				// The float cast avoids integer division; 1920/1080 in ints would be 1.
				background.GetComponent<AspectRatioFitter>().aspectRatio = (float)sprite.texture.width / sprite.texture.height;
				background.sprite = sprite;

				var rect = background.GetComponent<RectTransform>().rect;
				if (charImage == null)
				{
					// On first use, the background object is cloned as the overlay and parented
					// under the background. Its tween selector is stopped, its transform is reset,
					// and it is sized to a square of the longer side; for example, an 800x600 rect
					// gives 800x800.
					charImage = background.gameObject.Clone("image_character");
					charImage.transform.SetParent(background.transform);

					charImage.gameObject.GetComponent<StateSelector.TweenSelector_V3>().KillTweens();
					charImage.gameObject.GetComponent<StateSelector.TweenSelector_V3>().enabled = false;

					charImage.transform.localPosition = Vector3.zero;
					charImage.transform.localRotation = Quaternion.identity;
					charImage.transform.localScale = Vector3.one;
					charImage.GetComponent<RectTransform>()
							.SetSizeWithCurrentAnchors(Vector2.one * Mathf.Max(rect.width, rect.height));
				}
				else
				{
					charImage.SetActive(true);
				}
				// Same bundle path as the background, but the "character" asset.
				sprite = AssetBundleManager.LoadCardAsset<Sprite>(memberPath, "character");

				charImage.GetComponent<AspectRatioFitter>().aspectRatio = (float)sprite.texture.width / sprite.texture.height;
				var image = charImage.GetComponent<Image>();
				image.sprite = sprite;
			}

			TextTranslatorEx.SetTextTranslator(titleText, msg.EventModeData.TitleKey);

			// With fewer than seven allowed days, the allowed weekdays are listed instead of a
			// date range.
			if (msg.EventModeData.AvailableDayOfWeekSet.Count < 7)
			{
				dateTimeGroup.SetActive(true);
				CultureInfo ci = new CultureInfo(DB.LocalizationDataRepository.TargetLanguage.ToLocaleCode());
				var availableDays = new StringBuilder();
				availableDays.Append("<Color=#ffd300>");
				foreach (var dow in msg.EventModeData.AvailableDayOfWeekSet)
				{
					// DayNames is indexed by the DayOfWeek value (Sunday is 0) and uses the target
					// language's culture; names appear in the set's enumeration order.
					var dowName = ci.DateTimeFormat.DayNames[(int)dow];
					availableDays.Append(dowName);
					availableDays.Append(", ");
				}
				// Drops the separator left after the last day name.
				availableDays.Remove(availableDays.Length - 2, 2);//", " 삭제
				availableDays.Append("</Color>");

				// The translation is used as a format with the coloured day list as {0}; an empty
				// translation shows the bare list.
				var formatString = DB.LocalizationDataRepository.TranslateText("Text/EventMode/AvailableDayOfWeek");
				if (formatString.IsNullOrEmpty())
				{
					dateText.text = availableDays.ToString();
				}
				else
				{
					dateText.text = string.Format(formatString, availableDays.ToString());
				}

				var lang = DB.LocalizationDataRepository.TargetLanguage;
				dateText.font = FontManager.FindFont(lang, FontPurpose.Other);
			}
			else if(msg.EventModeData.StartTime != null && msg.EventModeData.EndTime != null)
			{
				// The offset is found by converting tomorrow's UTC midnight to local time.
				// ToLocalTime treats this Unspecified-kind value as UTC, so the difference is the
				// local offset.
				var utcNow = System.DateTime.UtcNow;
				var serverResetTime = new System.DateTime(utcNow.Year, utcNow.Month, utcNow.Day) + System.TimeSpan.FromDays(1);
				var localResetTime = serverResetTime.ToLocalTime();
				var timeSpan = localResetTime - serverResetTime;
				// Only whole hours are kept; UTC+9 gives "+9", UTC-5 gives "-5", and UTC gives
				// "+0".
				int seconds = timeSpan.Hours;
				string timeZone = seconds < 0 ? seconds.ToString() : ("+" + seconds);
				// Uses a 12-hour clock with an AM/PM designator from the current culture.
				string startTime = msg.EventModeData.StartTime.Value.ToLocalTime().ToString("yyyy.MM.dd hh:mm tt");//지역 시간 변환
				string endTime = msg.EventModeData.EndTime.Value.ToLocalTime().ToString("yyyy.MM.dd hh:mm tt");//지역 시간 변환

				dateTimeGroup.SetActive(true);
				dateText.CheckDefaultFont().text = string.Format("{0}  -  {1} (UTC {2})", startTime, endTime, timeZone);
			}
			else
			{
				dateTimeGroup.SetActive(false);
			}

			resetTimeText.CheckDefaultFont().text = "AM 06:00";
			scrollRect.SetData(msg.StageScrollDataList);
		}

		/// <summary>
		/// Closes the panel the same way as the OnBack action pushed in the handler.
		/// </summary>
		void InGamePopup2_Confirm()
		{
			gameObject.SetActive(false);
			new MVStateModule.PopHistory().Dispatch();
		}
	}
}
