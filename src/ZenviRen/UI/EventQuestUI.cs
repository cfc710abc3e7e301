/*
 * Runs the event quest panel. An Initialize message opens it and fills the dates, remaining time,
 * title, overall progress, total reward and quest rows; Update later refreshes the progress, the
 * button and the rows from a new list. The panel starts inactive and transparent and becomes
 * visible only once it is displaying, so its content is laid out before it shows. The messages set
 * eventNewsData and scrollDataList, which the button, the reddot handler and SetScrollItem then
 * read, so Initialize must come first. The receive button sends a ReceiveReward request, and a
 * successful reply disables the button.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.MVLayoutGroup;
using DG.Tweening;
using Melvezo;
using SilvervineServerEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class EventQuestUI : MVUIPartBehaviour
    {
        [SceneObject("./Background")] Image background;
        [SceneObject("./RemainTimeGroup")] StateSelector.StateSelector_V3 remainTimeSelector;
        [SceneObject("./Text_RemainTime")] Text remainTimeText;
        [SceneObject("./DateGroup")] Image dateGroup;
        [SceneObject("./Text_Date")] Text dateText;
        [SceneObject("./Text_Title")] Text titleText;
        [SceneObject("./ProgressGroup")] StateSelector.StateSelector_V3 totalRewardSelector;
        [SceneObject("./GaugeBar")] StatusSelector progressSelector;
        [SceneObject("./GaugeBar")] MVProgressBar progressBar;
        [SceneObject("./Text_Progress")] Text detailProgressText;
        [SceneObject("./RewardIcon")] RewardIcon rewardIcon;
        [SceneObject("./Text_RewardPrice")] Text rewardCountText;
        [SceneObject("./Button_ReceiveReward")] Button receiveButton;
        [SceneObject("./Button_ReceiveReward")] StatusSelector receiveButtonSelector;
        [SceneObject("./ScrollRect")] ScrollRect scrollRect;
        [SceneObject("./ItemGroup")] Transform itemGroup;
        [SceneObject("./Content")] MVVerticalLayoutGroup contentLayoutGroup;
        [SceneObject("./Content/ItemGroup")] MVVerticalLayoutGroup itemGroupLayoutGroup;

        [SerializeField] EventQuestScrollItem eventQuestItemSample;

        /// <summary>
        /// Hides the panel through its alpha while the panel is being filled.
        /// </summary>
        private CanvasGroup canvasGroup;
        private EventNewsItem eventNewsData;
        private List<EventQuestScrollData> scrollDataList;
        /// <summary>
        /// Rows created so far, in display order; Update calls reuse them, and Initialize empties
        /// the list.
        /// </summary>
        private List<EventQuestScrollItem> scrollItemList = new List<EventQuestScrollItem>();

        protected override void Awake()
        {
            base.Awake();
            // The button disables itself before sending, so a second press cannot send another
            // request; only a successful reply is handled below.
            receiveButton.onClick.AddListener(() =>
            {
                if(receiveButtonSelector != null)
                {
                    receiveButtonSelector.Set("Off");
                }
                receiveButton.interactable = false;
                new ReceiveReward() { EventNewsData = eventNewsData }.Request(this);
                SoundModule.PlayUISound(UISound.Confirm, receiveButton.gameObject);
            });
            // The panel starts hidden until an Initialize message arrives.
            gameObject.SetActive(false);
            canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
        }

        [Handler]
        private IEnumerator Handler(Initialize msg)
        {
            // Setting alpha to 0 before activation keeps the half-built panel invisible until the
            // end of this handler.
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);
            // Going back deactivates the panel and then pops the history state.
            new UIHistoryModule.PushHistory()
            {
                OnBack = () =>
                {
                    gameObject.SetActive(false);
                    new MVStateModule.PopHistory().Dispatch();
                }
            }.Dispatch();

            eventNewsData = msg.EventNewsData;
            scrollDataList = msg.ScrollDataList;
            var texture = msg.CoverImage;
            if(texture != null)
            {
                // Fades the background from transparent to white over 0.1 seconds while the new
                // sprite is assigned.
                var transparent = new Color(0, 0, 0, 0);
                background.color = transparent;
                background.DOColor(Color.white, 0.1f);
                // Uses the whole texture with a centred pivot. The name marks the sprite with its
                // link target, and HideAndDontSave keeps it out of the hierarchy and out of scene
                // saving.
                var coverImage = Sprite.Create(texture, Rect.MinMaxRect(0, 0, texture.width, texture.height), Vector3.one * 0.5f);
                coverImage.name = "<web>" + msg.EventNewsData.LinkTarget;
                coverImage.hideFlags = HideFlags.HideAndDontSave;
                background.sprite = coverImage;
            }

            if(eventNewsData.EndTime != null)
            {
                var endTime = eventNewsData.EndTime.Value.ToDateTime(Timezone.UTC);
                var toLocalTime = endTime.ToLocalTime();
                // Only the hour part of the local offset is used: UTC+9 gives 9 and the text "+9",
                // UTC-5 gives "-5", and zero gives "+0". The minutes of an offset such as +5:30
                // are dropped.
                var timezone = (toLocalTime - endTime).Hours;
                var timezoneText = timezone < 0 ? timezone.ToString() : "+" + timezone;
                // Both ends of the range use a 12-hour clock with an AM/PM designator.
                var startTime = eventNewsData.StartTime.ToDateTime(Timezone.UTC).ToLocalTime().ToString("yyyy.MM.dd hh:mm tt");
                var endTimeText = toLocalTime.ToString("yyyy.MM.dd hh:mm tt");
                dateGroup.SetActive(true);
                dateText.CheckDefaultFont().text = string.Format("{0}  -  {1} (UTC {2})", startTime, endTimeText, timezoneText);

                // The label's current text serves as the format pattern for the count. Only the
                // largest unit above zero is shown: 2 days 5 hours gives Days with 2, and 3 hours
                // 40 minutes gives Hours with 3. Under one minute, or after the end, no branch
                // runs and the selector and text stay as they were.
                var remainTime = endTime - DateTime.UtcNow;
                if(remainTime.Days > 0)
                {
                    remainTimeSelector.Set("Days");
                    remainTimeText.text = string.Format(remainTimeText.text, remainTime.Days);
                }
                else if(remainTime.Hours > 0)
                {
                    remainTimeSelector.Set("Hours");
                    remainTimeText.text = string.Format(remainTimeText.text, remainTime.Hours);
                }
                else if(remainTime.Minutes > 0)
                {
                    remainTimeSelector.Set("Mins");
                    remainTimeText.text = string.Format(remainTimeText.text, remainTime.Minutes);
                }
            }
            else
            {
                // Events without an end time show no dates and an empty remaining-time label.
                dateGroup.SetActive(false);
                remainTimeSelector.Set("Default");
                remainTimeText.text = string.Empty;
            }

            // The title key comes from the quest group keyed by the link target; an unknown target
            // leaves the title empty.
            if(EventQuestDataRepository.EventQuestGroupDatas.ContainsKey(eventNewsData.LinkTarget))
            {
                var eventQuest = EventQuestDataRepository.EventQuestGroupDatas[eventNewsData.LinkTarget];
                titleText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(eventQuest.TitleKey);
            }
            else
            {
                titleText.CheckDefaultFont().text = string.Empty;
            }

            // Sums all objectives of all quests. For example, a quest at 3/5 and 5/5 plus one at
            // 0/10 gives 8 of 20, a bar value of 0.4 and "40%".
            int sum = 0;
            int maxSum = 0;
            foreach(var data in msg.ScrollDataList)
            {
                foreach(var objectiveData in data.ObjectiveDataList)
                {
                    sum += objectiveData.ProgressCount;
                    maxSum += objectiveData.MaxCount;
                }
            }
            progressBar.Value = (float)sum / maxSum;
            detailProgressText.text = string.Format("{0}%", Mathf.FloorToInt((float)sum / maxSum * 100));

            // The panel counts as complete only when every quest's reward has been received.
            var receiveCount = msg.ScrollDataList.FindAll(data => data.IsReceive).Count;
            var maxCount = msg.ScrollDataList.Count;
            progressSelector.Set(receiveCount < maxCount ? "Unupgradeable" : "Upgradeable");
            totalRewardSelector.Set(receiveCount < maxCount ? "AllEventQuestProgress" : "AllEventQuestCompleted");

            // The total reward group shows only when there is at least one reward.
            totalRewardSelector.gameObject.SetActive(msg.RewardData.Any());
            // The total reward can be taken only if it is not yet received and every quest is;
            // when it cannot, the selector stays unchanged and only interactability is turned off.
            var isButtonEnable = !msg.IsReceive && receiveCount >= maxCount;
            if(isButtonEnable)
            {
                receiveButtonSelector.Set("On");
            }
            receiveButton.interactable = isButtonEnable;
            // Each reward overwrites the single icon and count, so only the last entry stays
            // displayed.
            foreach(var data in msg.RewardData)
            {
                rewardIcon.SetData(data);
                rewardCountText.CheckDefaultFont().text = data.Count.ToString();
            }

            // Every Initialize destroys the rows and rebuilds them from the sample.
            scrollItemList.Clear();
            itemGroup.ClearChildren();
            SetScrollItem();

            // Scrolls the list back to the top before waiting one frame and then waiting for the
            // display.
            scrollRect.content.anchoredPosition = Vector3.zero;
            yield return null;
            yield return WaitFor.OnDisplaying();
            canvasGroup.alpha = 1;
        }

        [Handler]
        private IEnumerator Handler(Update msg)
        {
            scrollDataList = msg.ScrollDataList;

            // Recomputes the totals for the new list the same way Initialize does.
            int sum = 0;
            int maxSum = 0;
            foreach(var data in scrollDataList)
            {
                foreach(var objectiveData in data.ObjectiveDataList)
                {
                    sum += objectiveData.ProgressCount;
                    maxSum += objectiveData.MaxCount;
                }
            }
            progressBar.Value = (float)sum / maxSum;
            detailProgressText.text = string.Format("{0}%", Mathf.FloorToInt((float)sum / maxSum * 100));

            var maxCount = scrollDataList.Count;
            var receiveCount = scrollDataList.FindAll(data => data.IsReceive).Count;
            totalRewardSelector.Set(receiveCount < maxCount ? "AllEventQuestProgress" : "AllEventQuestCompleted");
            progressSelector.Set(receiveCount < maxCount ? "Unupgradeable" : "Upgradeable");

            // Update carries no received flag for the total reward, so enabling depends only on
            // all quests being received; when the button is enabled, the selector is not changed
            // here.
            var isButtonEnable = receiveCount >= maxCount;
            if(!isButtonEnable && receiveButtonSelector != null)
            {
                receiveButtonSelector.Set("Off");
            }
            receiveButton.interactable = isButtonEnable;

            // Waits one frame, then refreshes the existing rows in place instead of rebuilding
            // them.
            yield return null;
            SetScrollItem();
        }

        [ReplyHandler]
        private void Handler(ReceiveReward msg)
        {
            // On failure nothing changes, so the button stays as the click left it.
            if(msg.Success == true)
            {
                receiveButton.interactable = false;
                if(receiveButtonSelector != null)
                {
                    receiveButtonSelector.Set("Off");
                }
            }
        }

        [Handler]
        private void Handler(ReddotMessage.SetEventQuestReddotCall msg)
        {
            // Ignored until Initialize has stored an event; the query result drives the selector
            // but not the button's interactability.
            if(eventNewsData != null)
            {
                // 버튼 레드닷 업데이트
                var isReddotQuery = new EventNewsModule.ReddotQuery { EventName = eventNewsData.LinkTarget }.Query();
                receiveButtonSelector.Set(isReddotQuery ? "On" : "Off");
            }
        }

        /// <summary>
        /// Matches the rows to scrollDataList. With 5 rows and 3 entries, rows 3 and 4 are hidden
        /// and rows 0 to 2 are refilled; with 2 rows and 4 entries, rows 0 and 1 are refilled and
        /// two clones of the sample are added.
        /// </summary>
        private void SetScrollItem()
        {
            var itemCount = scrollItemList.Count;
            // Hides surplus rows first; this loop does not run when there are no more rows than
            // entries.
            for(int i = scrollDataList.Count; i < itemCount; ++i)
            {
                scrollItemList[i].SetActive(false);
            }

            for(int i = 0; i < scrollDataList.Count; ++i)
            {
                if(i < itemCount)
                {
                    scrollItemList[i].SetActive(true);
                    scrollItemList[i].SetData(scrollDataList[i]);
                }
                else
                {
                    var newObject = Instantiate(eventQuestItemSample, itemGroup);
                    newObject.SetData(scrollDataList[i]);
                    scrollItemList.Add(newObject);
                }
            }
        }

        /// <summary>
        /// Sent to open the panel with everything it shows; IsReceive tells whether the total
        /// reward was already taken.
        /// </summary>
        public class Initialize : MessageBase
        {
            public EventNewsItem EventNewsData { get; set; }
            public List<ProductData> RewardData { get; set; }
            public List<EventQuestScrollData> ScrollDataList { get; set; }
            public bool IsReceive { get; set; }
            public Texture2D CoverImage { get; set; }
        }

        /// <summary>
        /// Sent to refresh the progress and the rows after the panel is open.
        /// </summary>
        public class Update : MessageBase
        {
            public List<EventQuestScrollData> ScrollDataList { get; set; }
        }

        /// <summary>
        /// Request for the event's total reward; its reply reaches the reply handler above.
        /// </summary>
        public class ReceiveReward : SuccessRequestBase
        {
            public EventNewsItem EventNewsData;
        }
    }
}
