/*
 * Drives the guild main chat panel. A Show message fills the guild header (emblem, name, level,
 * experience, members, weekly support, notice) and the card-request state. Hide and the panel's
 * own Start deactivate it. A coroutine counts down an open card request once a second and unlocks
 * the request button when it expires. Each frame, Update raises the chat scroll area above the
 * on-screen keyboard. Finished chat input is sent as a guild chat message.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using ZenviRen.UI;
using ZenviRen.Data;
using ZenviRen.Protocol;
using static ZenviRen.Data.DB;
using SilvervineServerEngine;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.ReddotIndicator;
using static ZenviRen.ResolutionModule;

namespace ZenviRen.UI.Guild
{
    /// <summary>
    /// Reacts both to its own nested message types and to guild messages, through Handler-marked
    /// methods.
    /// </summary>
    public class GuildChatUI : MVUIPartBehaviour
    {
        #region Messages
        /// <summary>
        /// Carries the guild details and the current card request; a null request means none is
        /// open.
        /// </summary>
        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
            public CardRequestRow CardRequestRow;
        }
        public class Hide : MessageBase { }

        /// <summary>
        /// Sent when the card request changes without reopening the panel; it goes through the same
        /// button and timer logic as Show.
        /// </summary>
        public class UpdateCardRequestRow : MessageBase
        {
            public CardRequestRow CardRequestRow;
        }
        #endregion Messages

        #region Scene References
        [SceneObject("./GuildInfo/Emblem")]
        private Image emblem = default;
        [SceneObject("./GuildInfo/GuildName")]
        private Text guildNameText = default;
        [SceneObject("./GuildInfo/Text_Lv")]
        private Text guildLevelText = default;
        [SceneObject("./LevelGauge")]
        private MVProgressBar guildExpBar = default;
        [SceneObject("./LevelGauge/Text_Gauge")]
        private Text guildExpText = default;
        [SceneObject("./GuildInfo/Text_Members")]
        private Text guildMemberCountText = default;
        [SceneObject("./GuildInfo/Text_WeeklySupport")]
        private Text guildWeeklySupportText = default;
        [SceneObject("./GuildInfo/Text_Notice")]
        private Text guildNoticeText = default;
        [SceneObject("./EtcButton")]
        private Button etcButton = default;

        [SerializeField]
        private float chatInputVarHeight = 115;
        [SceneObject("./ChatInputField")]
        private InputField chatInputField = default;
        [SceneObject("./Text_RequestTime")]
        private Text requestCardTimeText = default;
        [SceneObject("./RequestCardButton")]
        private Button requestCardButton = default;

        [SceneObject("./ScrollRect")]
        private Transform scrollRectTF = default;
        [SceneObject("./InputGroup")]
        private Transform inputGroupTF = default;
        #endregion Scene References

        /// <summary>
        /// Resting y positions captured in Start, used as the base when offsetting for the
        /// keyboard.
        /// </summary>
        private float scrollRectY = 0;
        private float inputGroupY = 0;
        private Chore resetTimerChore = null;
        /// <summary>
        /// The open card request being counted down; null means the request button is enabled.
        /// </summary>
        private CardRequestRow cardRequestRow = null;

        protected override void Awake()
        {
            base.Awake();

            etcButton.onClick.AddListener(
                () => {
                    new GuildMessage.Call_GuildEtcPopup().Dispatch();
                    SoundModule.PlayUISound(UISound.Click, etcButton.gameObject);
                });
            chatInputField.onEndEdit.AddListener(OnEditEndChat);
            requestCardButton.onClick.AddListener(
                () => {
                    new GuildMessage.Call_RequestCardListPopup().Dispatch();
                    SoundModule.PlayUISound(UISound.Click, requestCardButton.gameObject);
                });

            // The countdown coroutine is only created here; the handlers start it when a request
            // row arrives.
            resetTimerChore = Chore.Create(ResetTimerChore);
        }
        protected override void Start()
        {
            base.Start();

            // Captured before the panel hides itself, so these are the layout positions before any
            // keyboard offset.
            scrollRectY = scrollRectTF.localPosition.y;
            inputGroupY = inputGroupTF.localPosition.y;

            Debug.Log("Start inputGroupY: " + inputGroupY + "scrollRectY: " + scrollRectY);

            // The panel starts hidden and appears only on a Show message.
            gameObject.SetActive(false);
        }
        protected override void OnDisable()
        {
            base.OnDisable();

            // Any unsent text is discarded whenever the panel is hidden.
            chatInputField.text = string.Empty;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            resetTimerChore.Cancel();
        }
        private void Update()
        {
            bool isVisible = false;
            {
                isVisible = TouchScreenKeyboard.visible;
            }

            // The keyboard query can fail, and then the height counts as zero.
            if (isVisible)
            {
                var getKeyboardHeight = new GetKeyboardHeight();
                var keyboardHeight = (getKeyboardHeight.Query()) ? getKeyboardHeight.Height : 0;
                float marginBottom = 0;
                var notchSupport = GetComponentInParent<NotchSupport>();
                // A notch margin is subtracted only when a NotchSupport parent exists and is
                // enabled.
                if (notchSupport != null && notchSupport.enabled)
                {
                    marginBottom = notchSupport.MarginBottom;
                }
                Debug.Log(
                    "inputGroupY    : " + inputGroupY + "\n" +
                    "scrollRectY   : " + scrollRectY + "\n" +
                    "keyboardHeight: " + keyboardHeight + "\n" +
                    "inputVarHeight: " + chatInputVarHeight + "\n" +
                    "marginBottom  : " + marginBottom
                );
                // Example: base 0, keyboard 600, input bar 115, margin 34 gives a y of 451,
                // lifting the list clear of the keyboard and input bar.
                scrollRectTF.localPosition = scrollRectTF.localPosition.OverrideY(scrollRectY + keyboardHeight - chatInputVarHeight - marginBottom);
            }
            else
            {
                // With no keyboard the list is set back to its stored y every frame.
                scrollRectTF.localPosition = scrollRectTF.localPosition.OverrideY(scrollRectY);
            }
        }
        #region Handler
        [Handler]
        private void OnHandler(Show msg)
        {
            gameObject.SetActive(true);

            GuildDetailData detailData = msg.DetailData;

            emblem.sprite = GuildEmblemDataTable.GetEmblem(detailData.OptionData.EmblemName);
            guildNameText.CheckDefaultFont().text = detailData.BasicData.GuildName;
            guildLevelText.CheckDefaultFont().text = string.Format("LV.{0}", detailData.GuildLevel);
            guildMemberCountText.CheckDefaultFont().text = string.Format("{0}/{1}", detailData.MemberCount, detailData.MaxMember);
            guildWeeklySupportText.CheckDefaultFont().text = detailData.WeeklySurpport.ToString();
            guildNoticeText.CheckDefaultFont().text = detailData.OptionData.Notice;

            // Falls back to a translated placeholder when the guild has no notice.
            if (guildNoticeText.text.IsNullOrEmpty())
            {
                guildNoticeText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText("Text/Guild/EmptyNotice");
            }

            // A non-positive max experience, presumably at top level, shows a full bar instead of
            // dividing by it.
            if (detailData.MaxExp > 0)
            {
                guildExpBar.Value = (float)detailData.GuildExp / (float)detailData.MaxExp;
                // The percent is floored. Example: 37 of 120 gives 30.83, which shows as 30%.
                guildExpText.CheckDefaultFont().text = string.Format("{0}%", Mathf.FloorToInt((float)detailData.GuildExp / (float)detailData.MaxExp * 100));
            }
            else
            {
                guildExpBar.Value = 1;
                guildExpText.CheckDefaultFont().text = "100%";
            }

            cardRequestRow = msg.CardRequestRow;

            // The countdown is cancelled, then run again if a row exists, so an earlier countdown
            // stops before the new request is timed.
            if (cardRequestRow == null)
            {
                requestCardTimeText.SetActive(false);
                requestCardButton.interactable = true;
                resetTimerChore.Cancel();
            }
            else
            {
                requestCardTimeText.SetActive(true);
                requestCardButton.interactable = false;
                resetTimerChore.Cancel();
                resetTimerChore.Execute();
            }

            // The second guild state flag chooses whether the extra-options button shows its new
            // mark.
            etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[1] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);

            // Dispatches a placement-creation message with the id EnterGuildChat each time the
            // panel is shown.
            Melvezo.ToyModule.CreateTapjoyPlacement m = new Melvezo.ToyModule.CreateTapjoyPlacement();
            m.placementID = "EnterGuildChat";
            m.Dispatch();
        }
        [Handler]
        private void OnHandler(Hide msg)
        {
            gameObject.SetActive(false);
        }
        [Handler]
        private void OnHandler(UpdateCardRequestRow msg)
        {
            cardRequestRow = msg.CardRequestRow;

            if (cardRequestRow == null)
            {
                requestCardTimeText.SetActive(false);
                requestCardButton.interactable = true;
                resetTimerChore.Cancel();
            }
            else
            {
                requestCardTimeText.SetActive(true);
                requestCardButton.interactable = false;
                resetTimerChore.Cancel();
                resetTimerChore.Execute();
            }
        }

        [Handler]
        private void OnHandler(GuildMessage.UpdateJoinRequestReddotUI msg)
        {
            etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[1] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }

        /// <summary>
        /// Waits frame by frame until a request row exists, then updates the remaining time about
        /// once a second until the expiry passes. It then unlocks the request button, hides the
        /// time text and ends, so it has to be started again for the next request.
        /// </summary>
        private IEnumerator ResetTimerChore()
        {
            while (true)
            {
                if (cardRequestRow != null)
                {
                    string text = LocalizationDataRepository.TranslateText("Text/GuildScene/Root/GuildMain Canvas/GuildChatUI/Anchor/ScrollRect/ChatScrollItem_RequestCard/ContentsGroup/Text_RemainTime/Text_RemainTimeTitle/1413CA30");
                    // Remaining time is the row's expiry, read as UTC, minus the current UTC time;
                    // if that is already non-positive, the loop is skipped and the button unlocks
                    // at once.
                    var remainTime = cardRequestRow.expire.ToDateTime(Timezone.UTC) - System.DateTime.UtcNow;

                    while (remainTime.Ticks > 0)
                    {
                        remainTime = cardRequestRow.expire.ToDateTime(Timezone.UTC) - System.DateTime.UtcNow;
                        // Shows the largest unit: days alone, else hours with minutes, else
                        // minutes with seconds. Under one minute no branch matches and the text
                        // keeps its last value.
                        if (remainTime.Days > 0)
                        {
                            string daysAgo = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Days"), remainTime.Days);

                            requestCardTimeText.CheckDefaultFont().text = string.Format("{0} {1}", text, daysAgo);
                        }
                        else if (remainTime.Hours > 0)
                        {
                            string hoursAgo = string.Format(LocalizationDataRepository.TranslateText("Text/Time/HoursAgo"), remainTime.Hours, remainTime.Minutes);

                            requestCardTimeText.CheckDefaultFont().text = string.Format("{0} {1}", text, hoursAgo);
                        }
                        else if (remainTime.Minutes > 0)
                        {
                            // Here hoursAgo holds the minutes text and minutesAgo the seconds
                            // text, joined as minutes:seconds.
                            string hoursAgo = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Miniutes"), remainTime.Minutes);
                            string minutesAgo = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Seconds"), remainTime.Seconds);

                            requestCardTimeText.CheckDefaultFont().text = string.Format("{0} {1:00}:{2:00}", text, hoursAgo, minutesAgo);
                        }

                        // Recomputed once a second, so the shown time can lag by up to a second.
                        yield return WaitFor.Seconds(1);
                    }

                    requestCardButton.interactable = true;
                    requestCardTimeText.SetActive(false);
                    // Ends the coroutine rather than looping, so cardRequestRow is not watched
                    // again until a handler runs Execute.
                    yield break;
                }

                // One-frame wait while no request is open, so the outer loop does not spin without
                // yielding.
                yield return WaitFor.Update();
            }
        }
        #endregion Handler
        private void OnEditEndChat(string text)
        {
            // Empty input is ignored; text is sent as a Chat_Me chat entry and the field is
            // cleared.
            if (text == string.Empty)
                return;
            ChatData_Chat data = new ChatData_Chat
            {
                ChatType = ChatType.Chat_Me,
                ChatText = text
            };
            // The message is only dispatched here; the new line reaches the scroll list later,
            // when chat data arrives through the guild message handlers.
            new GuildMessage.SendChatData { ChatData = data }.Dispatch();

            chatInputField.text = string.Empty;
        }
    }
}
