/*
 * A normal guild chat row is filled from ChatData_Chat: the sender's card icon, their name, a
 * relative age label and the message text. Height is the message text's rect height plus a fixed
 * itemHeight, so rows grow with longer messages.
 */
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;
using System;
using SilvervineServerEngine;


namespace ZenviRen.UI.Guild
{
    public class GuildChatScrollItem_Chat : ScrollItem, IHeight
    {
        [SceneObject("./CARD_Compact")] private CardView cardView = null;
        [SceneObject("./CharacterName")] private Text characterNameText = null;
        [SceneObject("./Text_ChatLog")] private Text chatText = null;
        [SceneObject("./Text_Date")] private Text dateText = null;
        /// <summary>
        /// This is the fixed part of the row outside the message text. Height adds it to the text
        /// rect, for example 60 + 40 = 100.
        /// </summary>
        [SerializeField] private float itemHeight = 40f;

        public float Height => (chatText.transform as RectTransform).rect.height + itemHeight;

        public override void SetData(IScrollItemData data)
        {
            var chatData = data as ChatData_Chat;
            // When the icon name is empty or no card is found, cardView is not touched and keeps
            // whatever it showed before.
            if (!chatData.CharacterIconName.IsNullOrEmpty())            //캐릭터 아이콘
            {
                var characterCard = CardDataRepository.GetCardData(chatData.CharacterIconName);
                if (characterCard != null)
                {
                    cardView.Set(characterCard);
                }
            }

            FontManager.CheckDefaultFont(characterNameText).text = chatData.CharacterName;        //캐릭터 닉네임
            // The date is re-enabled on every bind because the last branch may have hidden it
            // during an earlier use of this pooled item.
            dateText.SetActive(true);
            // The age is now minus the message time. For example, 90 minutes gives HoursAgo with 1
            // and 30, and 5 minutes hides the date.
            TimeSpan timeStamp = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC) - chatData.dateTime;
            if (timeStamp.TotalDays >= 30d)
                TextTranslatorEx.SetTextTranslator(dateText, "Text/Time/LongTimeAgo");
            else if (timeStamp.TotalHours >= 24)
                TextTranslatorEx.SetTextTranslator(dateText, "Text/Time/DaysAgo", timeStamp.Days, timeStamp.Hours);
            else if (timeStamp.TotalMinutes >= 60)
                TextTranslatorEx.SetTextTranslator(dateText, "Text/Time/HoursAgo", timeStamp.Hours, timeStamp.Minutes);
            else if (timeStamp.TotalMinutes >= 10)
                TextTranslatorEx.SetTextTranslator(dateText, "Text/Time/MiniutesAgo", timeStamp.Minutes);
            else
                dateText.SetActive(false);

            FontManager.CheckDefaultFont(chatText).text = chatData.ChatText;      // 채팅 메세지
        }
    }
}
