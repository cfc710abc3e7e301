/*
 * A guild card-request row shows the requested card, the requester, a count/max gauge, a support
 * button and a live countdown. SetData lays the row out differently for the player's own request
 * and for other members' requests. It then restarts remainTimeChore, which refreshes the remaining
 * time every second. When the request expires, the chore disables the button and dispatches
 * RemoveChatItem with the row's ChatIndex. Pressing the button dispatches Show_SupportCard for
 * this request.
 */
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using EvtaRel.Data;
using Sirenix.OdinInspector;

namespace ZenviRen.UI.Guild
{
    public class GuildChatScrollItem_RequestCard : ScrollItem, IHeight
    {
        //- variable ---------------------------------------------------------------
        [SceneObject("./")] private StatusSelector selector = null;
        [SceneObject("./CARD_Compact_RT")] private CardView cardView = null;
        [SceneObject("./Text_RequestName")] private Text playerNameText = null;
        [SceneObject("./Text_RemainTime")] private Text remainTimeText = null;
        [SceneObject("./RequestCardGauge")] private MVProgressBar progressBar = null;
        [SceneObject("./RequestCardGauge")] private RectTransform progressBarRectTf = null;
        [SceneObject("./RequestCardGauge/Text")] private Text progressText = null;
        [SceneObject("./SupportCardButton")] private Button supportCardButton = null;
        [SceneObject("./SupportCardButton/RewardText")] private Text buttonText = null;
        [SceneObject("./SupportCardButton/RewardTextDisable")] private Text buttonDisableText = null;
        /// <summary>
        /// The gauge is gaugeWith wide for other members' requests, where the support button is
        /// shown, and myGaugeWith wide for the player's own request, where the button is hidden.
        /// </summary>
        [SerializeField] private float gaugeWith = 280f;
        [SerializeField] private float myGaugeWith = 475f;
        [SerializeField] private Color nameColor;
        /// <summary>
        /// The chore is created once in Awake, restarted on every SetData and cancelled in
        /// OnDestroy.
        /// </summary>
        private Chore remainTimeChore = null;
        /// <summary>
        /// The coroutine and the click handler read this field when they run, so binding new data
        /// changes what both of them act on.
        /// </summary>
        private ChatData_RequestCard data;

        //- property ---------------------------------------------------------------
        public float Height => (transform as RectTransform).rect.height;

        //- method -----------------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();
            // The listener is added only once, in Awake, so rebinding a pooled item does not stack
            // extra handlers.
            supportCardButton.onClick.AddListener(OnClick_SupportCard);
            remainTimeChore = Chore.Create(RemainTimeChore);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            remainTimeChore.Cancel();
        }
        public override void SetData(IScrollItemData scrollData)
        {
            this.data = scrollData as ChatData_RequestCard;
            if (this.data.IsMyReqeust)
            {
                selector.Set("Me");
                progressBar.MaxWidth = this.myGaugeWith;
                // MaxWidth and the rect's x size are set together so the gauge's fill range
                // matches its visible width.
                progressBarRectTf.sizeDelta = progressBarRectTf.sizeDelta.OverrideX(this.myGaugeWith);      //마이 카드 요청 셋팅
                supportCardButton.SetActive(false);
                TextTranslatorEx.SetTextTranslator(playerNameText, "Text/Guild/Chat/CardRequest/Me");
            }
            else
            {
                selector.Set("OtherGuildMember");
                progressBar.MaxWidth = this.gaugeWith;
                progressBarRectTf.sizeDelta = progressBarRectTf.sizeDelta.OverrideX(this.gaugeWith);      //다른 카드 요청 셋팅
                supportCardButton.SetActive(true);
                // The name is wrapped in a rich-text colour tag. ToHtmlStringRGBA gives eight hex
                // digits, for example opaque red is "FF0000FF".
                string name = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(nameColor), this.data.UserName);
                TextTranslatorEx.SetTextTranslator(playerNameText, "Text/Guild/Chat/CardRequest/Other", name);
            }
            // Resetting and running the chore on every bind makes a reused item count down to this
            // request's Expire.
            this.remainTimeChore.Reset();
            this.remainTimeChore.Execute();
            var cardData = CardDataRepository.GetCardData(this.data.CardName);
            cardView.Set(cardData);
            // The float casts avoid integer division: 3/5 gives 0.6 here, while with ints it would
            // give 0.
            progressBar.Value = (float)this.data.Count / (float)this.data.MaxCount;
            FontManager.CheckDefaultFont(progressText).text = string.Format("{0}/{1}", this.data.Count, this.data.MaxCount);

            
            if (this.data.CardRow != null)
            {
                TimeSpan remainTime = this.data.Expire.ToDateTime(SilvervineServerEngine.Timezone.UTC) - DateTime.UtcNow;
                // Support needs all four conditions: a positive extra, a gauge that is not full,
                // time still left and Dominateable set. For example, at 5/5 the Value is 1 and the
                // button is disabled.
                supportCardButton.interactable = this.data.CardRow.extra > 0 && progressBar.Value != 1 && remainTime.Ticks > 0 && this.data.Dominateable == true;
                TextTranslatorEx.SetTextTranslator(buttonText,"Text/Guild/Chat/Support", this.data.CardRow.extra);
                TextTranslatorEx.SetTextTranslator(buttonDisableText, "Text/Guild/Chat/Support", this.data.CardRow.extra);
               
            }
            else
            {
                // Without a CardRow the button is disabled and both labels show 0.
                supportCardButton.interactable = false;
                TextTranslatorEx.SetTextTranslator(buttonText, "Text/Guild/Chat/Support", 0);
                TextTranslatorEx.SetTextTranslator(buttonDisableText, "Text/Guild/Chat/Support", 0);
            }
        }

        IEnumerator RemainTimeChore()
        {
            // If the request has already expired, the loop is skipped and removal is dispatched at
            // once.
            var remainTime = this.data.Expire.ToDateTime(SilvervineServerEngine.Timezone.UTC) - DateTime.UtcNow;
            while (remainTime.Ticks > 0)      //남은 시간이 있으면
            {
                remainTime = this.data.Expire.ToDateTime(SilvervineServerEngine.Timezone.UTC) - DateTime.UtcNow;
                string timeDisplay;
                // Days take priority over hours, and hours over minutes and seconds. Under one
                // minute no branch matches, so the text keeps its previous value.
                if (remainTime.Days > 0)
                {
                    timeDisplay = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Days"), remainTime.Days);
                    FontManager.CheckDefaultFont(remainTimeText).text = timeDisplay;
                }
                else if (remainTime.Hours > 0)
                {
                    timeDisplay = string.Format(LocalizationDataRepository.TranslateText("Text/Time/HoursAgo"), remainTime.Hours, remainTime.Minutes);
                    FontManager.CheckDefaultFont(remainTimeText).text = timeDisplay;
                }
                else if (remainTime.Minutes > 0)
                {
                    var time_01 = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Miniutes"), remainTime.Minutes);
                    var time_02 = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Seconds"), remainTime.Seconds);
                    FontManager.CheckDefaultFont(remainTimeText).text = string.Format("{0:00}:{1:00}", time_01, time_02);
                }
                // The loop re-checks the remaining time once per second.
                yield return WaitFor.Seconds(1f);
            }

            //남은 시간이 없으면 종료하고, 채팅아이템 삭제
            supportCardButton.interactable = false;
            // The row does not remove itself. It only dispatches RemoveChatItem with its
            // ChatIndex.
            var removeChatItem = new GuildMessage.RemoveChatItem();
            removeChatItem.ChatIndex = this.data.ChatIndex;
            removeChatItem.Dispatch();
        }


        /// <summary>
        /// The Odin [Button] attribute exposes TimeOver in the inspector. It cancels the chore
        /// first so the coroutine cannot send a second removal.
        /// </summary>
        [Button]
        private void TimeOver()
        {
            if(this.data != null)
            {
                remainTimeChore.Cancel();
                GuildMessage.RemoveChatItem removeChatItem = new GuildMessage.RemoveChatItem();
                removeChatItem.ChatIndex = this.data.ChatIndex;
                removeChatItem.Dispatch();
            }
            
        }
        private void OnClick_SupportCard()
        {
            // The popup receives the card row, the requester's UserId and the ChatIndex of this
            // row.
            var msg = new CardRequestAndSupportPopup.Show_SupportCard();
            msg.CardRow = this.data.CardRow;
            msg.UserId = this.data.UserId;
            msg.ChatIndex = this.data.ChatIndex;
            msg.Dispatch();
        }
    }
}
