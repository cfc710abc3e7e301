/*
 * Holds one player chat line for the guild chat list, storing the raw text and censoring it for
 * the current target language each time it is read.
 */
using ZenviRen.AssetBundle;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using Melvezo;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class ChatData_Chat : IChatData, IScrollItemData
    {
        public string CharacterName;
        public string CharacterIconName;
        public string FlagIconName;
        string chatText;
        public Timestamp dateTime;

        public ChatData_Chat() { }
        /// <summary>
        /// ChatText is read through its getter, so the copy stores the already censored text rather
        /// than the raw original.
        /// </summary>
        public ChatData_Chat(ChatData_Chat copy)
        {
            this.ChatType = copy.ChatType;
            this.CharacterName = copy.CharacterName;
            this.CharacterIconName = copy.CharacterIconName;
            this.FlagIconName = copy.FlagIconName;
            this.ChatText = copy.ChatText;
            this.dateTime = copy.dateTime;
            this.ChatIndex = copy.ChatIndex;
        }
        public ChatType ChatType { get; set; }
        public string ChatText
        {
            get
            {
                // Censoring runs on every read, so a change of target language also applies to
                // lines already stored.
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
