/*
 * Fills one slot of the event list from either event-mode data (a stage group) or event-news data,
 * and handles its start button. SetData drops the previous binding and cancels any running
 * countdown. It then passes the data to the overload for its type, which picks the root state and
 * sets the title, comment, decoration image, background, date texts and new mark. When an end time
 * exists, a countdown coroutine refreshes the remaining-time text at a coarser or finer step and
 * disables the button once time runs out. A click dispatches a selection message for the bound
 * data and records the same dispatch as a history entry.
 */
namespace ZenviRen.UI
{
    using ZenviRen.AssetBundle;
    using ZenviRen.Data;
    using static ZenviRen.Data.DB;
    using ZenviRen.Localization;
    using ZenviRen.Protocol;
    using ZenviRen.ReddotIndicator;
    using ZenviRen.Sound;
    using ZenviRen.UI.StateSelector;
    using DG.Tweening;
    using Melvezo;
    using IxmeZa;
    using static MVStateModule;
    using SilvervineServerEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using UnityEngine;
    using UnityEngine.UI;

    public partial class EventModeScrollItem : ScrollItem
    {
        /// <summary>
        /// Root state of the item: "Completed" or "Progress" while the event is open, and
        /// "Preparing" for news data outside its window.
        /// </summary>
        [SceneObject("./")]
        private StateSelector_V3 selector;

        [SceneObject("./ModeImage")]
        private Image background;

        [SceneObject("./RemainTimeGroup")]
        private StateSelector_V3 remainTimeSelector;

        [SceneObject("./Text_RemainTime")]
        private Text remainTimeText;

        [SceneObject("./Text_Title")]
        private Text titleText;

        [SceneObject("./Text_Comment")]
        private Text commentText;

        /// <summary>
        /// Set to "Empty" when the data has no end time, so no progress display is shown.
        /// </summary>
        [SceneObject("./ProgressState")]
        private StateSelector_V3 pregressSelector;

        [SceneObject("./StartButton")]
        private Button startButton;

        /// <summary>
        /// Shows the new-mark state on the start button, driven by the data's IsNewMark.
        /// </summary>
        [SceneObject("./StartButton")]
        private StatusSelector startButtonSelector;

        [SceneObject("./EventImage")]
        private Image eventImage;

        /// <summary>
        /// Fallback background used when there is neither a downloaded cover texture nor a default
        /// cover path.
        /// </summary>
        [SerializeField]
        private Sprite loadingImage;

        /// <summary>
        /// Handle of the running countdown coroutine. It is cancelled on rebind, disable and
        /// destroy so an old countdown cannot keep writing into this item.
        /// </summary>
        private Chore remainTimeChore;
        /// <summary>
        /// At most one of these two references is non-null after SetData, and OnClickStartButton
        /// uses that to choose which message to send.
        /// </summary>
        private EventModeScrollData eventModeScrollData;
        private EventNewsScrollData eventNewsScrollData;

        protected override void Awake()
        {
            base.Awake();
            startButton.onClick.AddListener(OnClickStartButton);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The chore is null until the first countdown starts, so the check avoids a null call.
            if (remainTimeChore != null)
                remainTimeChore.Cancel();
        }

        protected override void OnDisable()
        {
            if (remainTimeChore != null)
                remainTimeChore.Cancel();
        }

        /// <summary>
        /// Only news-bound items react. The reddot query is re-run for the news link target, and
        /// the result is written back into the data object, so a later SetData with the same data
        /// shows the updated mark.
        /// </summary>
        [Handler]
        private void OnHandle(ReddotMessage.SetEventQuestReddotCall msg)
        {
            if(eventNewsScrollData != null)
            {
                EventNewsModule.ReddotQuery query = new EventNewsModule.ReddotQuery();
                query.EventName = eventNewsScrollData.EventNewsItem.LinkTarget;
                eventNewsScrollData.IsNewMark = query.Query();
                startButtonSelector.Set(eventNewsScrollData.IsNewMark ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
            }
        }

        /// <summary>
        /// Both references are cleared first, so data of any other type leaves the item with
        /// nothing bound and no countdown running.
        /// </summary>
        public override void SetData(IScrollItemData scrollData)
        {
            this.eventModeScrollData = null;
            this.eventNewsScrollData = null;

            // The countdown of the previously shown data is stopped before the new data can start
            // its own.
            if (remainTimeChore != null)
                remainTimeChore.Cancel();

            if (scrollData is EventModeScrollData)
            {
                SetData(scrollData as EventModeScrollData);
            }
            else if (scrollData is EventNewsScrollData)
            {
                SetData(scrollData as EventNewsScrollData);
            }
        }

        private void SetData(EventModeScrollData data)
        {
            eventModeScrollData = data;
            startButton.interactable = true;
            remainTimeText.SetActive(true);
            EventModeStageGroupData stageGroupData = data.StageGroupData;

            // The state is set only when the stage group is available now. Otherwise a warning is
            // logged and the root state is left as it was.
            if (stageGroupData.IsAvailable(DateTime.UtcNow))
            {
                EventModeSceneModule.GetComplete request = new EventModeSceneModule.GetComplete();
                request.EventScrollData = data;

                // The completion query decides between "Completed" and "Progress"; in the progress
                // case the end-date format arguments are first reset to zeros.
                if (request.Query())
                {
                    selector.Set("Completed");
                }
                else
                {
                    endDateText.SetStringFormatArgs(0, 0, 0, 0);
                    selector.Set("Progress");
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("(!IsVisible && !IsAvailable)인 데이터가 스크롤아이템에 들어왔습니다.");
            }

            FontManager.CheckDefaultFont(titleText).text = data.EventNewsItem.Title;
            FontManager.CheckDefaultFont(commentText).text = data.EventNewsItem.Content;
            SetDeco(data);
            SetBackground(data);

            // A set of fewer than 7 days means the group runs only on certain weekdays. Both date
            // texts then list those days in highlight colours instead of dates, and no countdown
            // runs.
            if (stageGroupData.AvailableDayOfWeekSet.Count < 7)
            {
                SetDateText(startDateText, stageGroupData.AvailableDayOfWeekSet, "#ffa200");
                SetDateText(endDateText, stageGroupData.AvailableDayOfWeekSet, "#22ebff");
                remainTimeSelector.SetActive(false);
            }
            else if (stageGroupData.EndTime != null)
            {
                SetDateText(startDateText, stageGroupData.StartTime);
                SetDateText(endDateText, stageGroupData.EndTime);
                remainTimeSelector.SetActive(true);
                remainTimeChore = Chore.Execute(RemainTimeChore(stageGroupData.EndTime.Value));
            }
            else
            {
                remainTimeSelector.SetActive(false);
                pregressSelector.Set("Empty");
            }

            // The new mark comes from the data as it was prepared. The reddot handler can change
            // it later for news data only.
            startButtonSelector.Set(data.IsNewMark ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }

        private void SetData(EventNewsScrollData data)
        {
            eventNewsScrollData = data;
            startButton.interactable = true;
            remainTimeText.SetActive(true);
            EventNewsItem eventNewsItem = data.EventNewsItem;

            DateTime start = eventNewsItem.StartTime.ToDateTime(Timezone.UTC);
            // A missing end time becomes DateTime.MaxValue, so an open-ended event counts as
            // running from its start onward.
            DateTime end = eventNewsItem.EndTime != null ? eventNewsItem.EndTime.Value.ToDateTime(Timezone.UTC) : DateTime.MaxValue;

            // The window is half-open: the event is running when start ≤ now < end. Before start
            // or at or after end the item shows "Preparing".
            if (start <= DateTime.UtcNow && DateTime.UtcNow < end)
            {
                EventModeSceneModule.GetComplete request = new EventModeSceneModule.GetComplete();
                request.EventScrollData = data;

                if (request.Query())
                {
                    selector.Set("Completed");
                }
                else
                {
                    endDateText.SetStringFormatArgs(0, 0, 0, 0);
                    selector.Set("Progress");
                }
            }
            else
            {
                selector.Set("Preparing");
            }

            FontManager.CheckDefaultFont(titleText).text = eventNewsItem.Title;
            FontManager.CheckDefaultFont(commentText).text = eventNewsItem.Content;
            SetDeco(data);
            SetBackground(data);

            // Dates and the countdown appear only for news with an end time. Open-ended news hides
            // the remaining-time group.
            if (eventNewsItem.EndTime != null)
            {
                SetDateText(startDateText, start);
                SetDateText(endDateText, end);
                remainTimeSelector.SetActive(true);
                remainTimeChore = Chore.Execute(RemainTimeChore(end));
            }
            else
            {
                remainTimeSelector.SetActive(false);
                pregressSelector.Set("Empty");
            }

            startButtonSelector.Set(data.IsNewMark ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }

        /// <summary>
        /// Decoration lookup is keyed by the news item's LinkTarget. A downloaded deco texture
        /// takes priority over the repository image path, and the image is hidden when neither
        /// exists or no decoration entry is found.
        /// </summary>
        private void SetDeco(EventScrollData eventScrollData)
        {
            if (!EventModeDataRepository.ContainsDecorationData(eventScrollData.EventNewsItem.LinkTarget))
            {
                eventImage.SetActive(false);
                return;
            }

            EventModeDecorationData eventModeDecorationData = EventModeDataRepository.GetDecorationData(eventScrollData.EventNewsItem.LinkTarget);
            Texture2D decoTexture = eventScrollData.DecoIamgeTexture;

            if (decoTexture != null)
            {
                // The pivot is Vector2.one (top-right corner), unlike the centred pivot used for
                // the background sprite.
                Sprite decorationSprite = Sprite.Create(decoTexture, Rect.MinMaxRect(0, 0, decoTexture.width, decoTexture.height), Vector2.one);
                decorationSprite.name = "<web>" + eventScrollData.EventNewsItem.LinkTarget + "_Deco";
                // HideAndDontSave keeps the runtime-created sprite out of the scene hierarchy and
                // scene saving.
                decorationSprite.hideFlags = HideFlags.HideAndDontSave;

                eventImage.SetActive(true);
                eventImage.sprite = decorationSprite;

                // Native size is applied before the configured offset and scale, so Scale
                // multiplies the image's own pixel size.
                eventImage.SetNativeSize();
                eventImage.transform.localPosition = eventModeDecorationData.Offset;
                eventImage.transform.localScale = Vector3.one * eventModeDecorationData.Scale;
            }
            else if (!eventModeDecorationData.ImagePath.IsNullOrEmpty())
            {
                eventImage.SetActive(true);
                eventImage.sprite = BundleResources.Load<Sprite>(eventModeDecorationData.ImagePath);
                eventImage.SetNativeSize();
                eventImage.transform.localPosition = eventModeDecorationData.Offset;
                eventImage.transform.localScale = Vector3.one * eventModeDecorationData.Scale;
            }
            else
            {
                eventImage.SetActive(false);
            }
        }

        /// <summary>
        /// Background priority is a downloaded cover texture, then the default cover path from card
        /// assets, then loadingImage. The "image_character" child is hidden first and is shown
        /// again only on the card-asset path.
        /// </summary>
        private void SetBackground(EventScrollData eventScrollData)
        {
            GameObject char_bg = background.gameObject.FindChild("image_character");

            if (char_bg != null)
                char_bg.SetActive(false);

            Texture2D eventBackgroundTexture = eventScrollData.CoverImageTexture;

            if (eventBackgroundTexture != null)
            {
                // The image starts fully transparent and is tweened to white over 0.1 s, so a
                // downloaded cover fades in.
                Color color = new Color(0, 0, 0, 0);
                background.color = color;
                background.DOColor(Color.white, .1f);
                Sprite eventBackgroundSprite = Sprite.Create(eventBackgroundTexture, Rect.MinMaxRect(0, 0, eventBackgroundTexture.width, eventBackgroundTexture.height), Vector2.one * 0.5f);
                eventBackgroundSprite.name = "<web>" + eventScrollData.EventNewsItem.LinkTarget;
                eventBackgroundSprite.hideFlags = HideFlags.HideAndDontSave;

                background.sprite = eventBackgroundSprite;
            }
            else if (!eventScrollData.DefaultCoverImagePath.IsNullOrEmpty())
            {
                string path = eventScrollData.DefaultCoverImagePath;
                // The "bg" and "character" sprites both come from the same card asset path.
                Sprite eventBackgroundSprite = AssetBundleManager.LoadCardAsset<Sprite>(path, "bg");

                background.sprite = eventBackgroundSprite;
                Rect rect = background.GetComponent<RectTransform>().rect;

                // The character layer is created once by cloning the background under itself. Its
                // tweens are killed and disabled so it stays still, and it is sized to a square of
                // the larger side: an 800×400 rect gives 800×800.
                if (char_bg == null)
                {
                    char_bg = background.gameObject.Clone("image_character");
                    char_bg.transform.SetParent(background.transform);
                    char_bg.gameObject.GetComponent<TweenSelector_V3>().KillTweens();
                    char_bg.gameObject.GetComponent<TweenSelector_V3>().enabled = false;
                    char_bg.transform.localPosition = Vector3.zero;
                    char_bg.transform.localRotation = Quaternion.identity;
                    char_bg.transform.localScale = Vector3.one;
                    char_bg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(Vector2.one * Mathf.Max(rect.width, rect.height));
                }
                else
                {
                    char_bg.SetActive(true);
                }

                eventBackgroundSprite = AssetBundleManager.LoadCardAsset<Sprite>(path, "character");
                var img = char_bg.GetComponent<Image>();
                img.sprite = eventBackgroundSprite;
            }
            else
            {
                background.sprite = loadingImage;
            }
        }

        /// <summary>
        /// A null date leaves the text untouched. Otherwise the date is shown in local time with a
        /// UTC offset suffix.
        /// </summary>
        private void SetDateText(TextTranslator text, DateTime? dateTime)
        {
            if (dateTime != null)
            {
                var date = dateTime.Value;
                var localDate = date.ToLocalTime();

                // Only the whole-hour part of the local−UTC difference is taken. For example,
                // 03:00 UTC in a +9 zone gives local 12:00, utcOffset 9, so the suffix is " (UTC
                // +9)" with hour "12" and designator "PM".
                int utcOffset = localDate.Subtract(date).Hours;
                string offSetStr = utcOffset < 0 ? utcOffset.ToString() : $"+{utcOffset}";
                string localDate_Hour = localDate.ToString("hh");
                string localDate_HeadTail = localDate.ToString("tt");

                text.SetStringFormatArgs(localDate.Month, localDate.Day, localDate_Hour, localDate_HeadTail);
                text.ApplyTranslate();
                // The suffix is appended after ApplyTranslate, so it follows the translated date
                // text.
                text.text += string.Format(" (UTC {0})", offSetStr);
            }
        }

        /// <summary>
        /// Day names come from the current target language's culture, indexed by DayOfWeek (Sunday
        /// is 0), and the list is wrapped in a colour tag. For example, Saturday and Sunday with
        /// "#ffa200" give "&lt;Color=#ffa200&gt;Saturday, Sunday&lt;/Color&gt;" under an English
        /// culture.
        /// </summary>
        private void SetDateText(TextTranslator text, IEnumerable<DayOfWeek> dayOfWeekSet, string highlightColor)
        {
            var cultureInfo = new CultureInfo(LocalizationDataRepository.TargetLanguage.ToLocaleCode());
            var sb = new StringBuilder();
            sb.AppendFormat("<Color={0}>", highlightColor);

            foreach (var day in dayOfWeekSet)
            {
                var dayName = cultureInfo.DateTimeFormat.DayNames[(int)day];
                sb.Append(dayName);
                sb.Append(", ");
            }

            // Removes the trailing ", " left by the last loop pass.
            sb.Remove(sb.Length - 2, 2);
            sb.Append("</Color>");
            var format = LocalizationDataRepository.TranslateText("Text/EventMode/AvailableDayOfWeek");

            // With no translated template, the coloured day list is shown alone; otherwise it
            // fills the template's {0}.
            if (format.IsNullOrEmpty())
            {
                text.text = sb.ToString();
            }
            else
            {
                text.text = string.Format(format, sb.ToString());
            }
        }

        /// <summary>
        /// Each pass shows the largest non-zero unit and waits one of that unit, then recomputes
        /// the span from the clock. For example, 3 days 5 hours shows 3 and waits a day, leaving 2
        /// days 5 hours. The current text of remainTimeText serves as the format string for the
        /// count.
        /// </summary>
        private IEnumerator RemainTimeChore(DateTime endTime)
        {
            TimeSpan timeSpan = endTime - DateTime.UtcNow;

            while (timeSpan.Ticks > 0)
            {
                if (timeSpan.Days > 0)
                {
                    remainTimeSelector.Set("Days");
                    remainTimeText.CheckDefaultFont().text = string.Format(remainTimeText.text, timeSpan.Days);
                    yield return WaitFor.Seconds(60 * 60 * 24);
                }
                else if (timeSpan.Hours > 0)
                {
                    remainTimeSelector.Set("Hours");
                    remainTimeText.CheckDefaultFont().text = string.Format(remainTimeText.text, timeSpan.Hours);
                    yield return WaitFor.Seconds(60 * 60);
                }
                else if (timeSpan.Minutes > 0)
                {
                    remainTimeSelector.Set("Mins");
                    remainTimeText.CheckDefaultFont().text = string.Format(remainTimeText.text, timeSpan.Minutes);
                    yield return WaitFor.Seconds(60);
                }
                else
                {
                    // In the final minute the raw seconds number replaces the text, ticking every
                    // second.
                    remainTimeText.text = timeSpan.Seconds.ToString();
                    yield return WaitFor.Seconds(1);
                }

                timeSpan = endTime - DateTime.UtcNow;
            }

            // Reached once the end time has passed, including right away when it is already past
            // at start. The button is disabled and the remaining-time text hidden.
            startButton.interactable = false;
            remainTimeText.SetActive(false);
        }

        private void OnClickStartButton()
        {
            // The lambda reads the two data fields when it runs, not when it is created, so a
            // replay after the item is rebound sends whatever data is bound at that moment.
            Action addHistoryAction = () =>
            {
                if (eventModeScrollData != null)
                {
                    SelectEventMode message = new SelectEventMode();
                    message.StageGroupId = eventModeScrollData.StageGroupData.Id;
                    message.CoverImageTexture = eventModeScrollData.CoverImageTexture;
                    message.IsDailyStage = eventModeScrollData.IsDailyStage;
                    message.Dispatch();
                }
                else if (eventNewsScrollData != null)
                {
                    SelectEventNews message = new SelectEventNews();
                    message.EventNewsItem = eventNewsScrollData.EventNewsItem;
                    message.CoverImageTexture = eventNewsScrollData.CoverImageTexture;
                    message.Dispatch();
                }
            };

            // The selection is dispatched now, and the same action is then registered as a "Popup"
            // history entry so it can be replayed.
            addHistoryAction();

            AddHistory addHistory = new AddHistory();
            addHistory.Name = "Popup";
            addHistory.Action = addHistoryAction;
            addHistory.Dispatch();

            SoundModule.PlayUISound(UISound.Confirm, this.startButton.gameObject);
        }

        /// <summary>
        /// 선택한 이벤트/모드를 나타내는 메시지
        /// </summary>
        public class SelectEventMode : MessageBase
        {
            /// <summary>
            /// Filled from the stage group Id; EventModeUI.MoveToItem matches items by this same
            /// Id.
            /// </summary>
            public string StageGroupId { get; set; }
            public Texture2D CoverImageTexture { get; set; }
            public bool IsDailyStage { get; set; }
        }

        /// <summary>
        /// 선택한 이벤트뉴스를 나타내는 메시지
        /// </summary>
        public class SelectEventNews : MessageBase
        {
            public EventNewsItem EventNewsItem { get; set; }
            public Texture2D CoverImageTexture { get; set; }
        }
    }
}
