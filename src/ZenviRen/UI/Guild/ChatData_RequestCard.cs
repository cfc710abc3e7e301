/*
 * Holds a guild chat entry for a card request, carrying the requester, card, counts, expiry and
 * flags alongside the chat text. That text is stored raw and censored for the target language on
 * each read.
 */
using ZenviRen.AssetBundle;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using Melvezo;
using DG.Tweening;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class ChatData_RequestCard : IChatData, IScrollItemData
    {
        string chatText;
        public long UserId;
        public string UserName;
        public string CardName;
        public int Count;
        public int MaxCount;
        public CardRow CardRow;
        public Timestamp Expire;
        public bool IsMyReqeust;
        public bool Dominateable;

        public ChatData_RequestCard() { }
        /// <summary>
        /// ChatText is read through the censoring getter, so the copy stores censored rather than
        /// raw text.
        /// </summary>
        public ChatData_RequestCard(ChatData_RequestCard copy)
        {
            this.ChatType = copy.ChatType;
            this.ChatText = copy.ChatText;
            this.ChatIndex = copy.ChatIndex;
            this.UserId = copy.UserId;
            this.UserName = copy.UserName;
            this.Count = copy.Count;
            this.MaxCount = copy.MaxCount;
            this.CardRow = copy.CardRow;
            this.Expire = copy.Expire;
            this.IsMyReqeust = copy.IsMyReqeust;
            this.CardName = copy.CardName;
            this.Dominateable = copy.Dominateable;
        }
        public ChatType ChatType { get; set; }
        public string ChatText
        {
            get
            {
                // Uses the same censoring as ChatData_Chat, so both entry kinds filter text alike.
                return CensoredWordDataRepository.GetCensoredChat(LocalizationDataRepository.TargetLanguage, chatText);
            }
            set
            {
                chatText = value; 
            }
        }
        public long ChatIndex { get; set; }
    }
}
