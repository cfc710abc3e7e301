/*
 * Represents a guild system notice whose text is produced on each read from NoticeType and Params,
 * using localized templates. Text assigned through the setter is discarded, so the message always
 * follows the current language.
 */
using static ZenviRen.Data.DB;
using Melvezo;

namespace ZenviRen.UI.Guild
{
    public class ChatData_Notice : IChatData, IScrollItemData
    {
        public ChatData_Notice() { }
        public ChatData_Notice(ChatData_Notice copy)
        {
            this.ChatType = copy.ChatType;
            this.NoticeType = copy.NoticeType;
            // Params is an array, so the copy shares the same argument array with the original.
            this.Params = copy.Params;
            this.ChatText = copy.ChatText;
            this.ChatIndex = copy.ChatIndex;
        }
        public ChatType ChatType { get; set; }
        public string NoticeType { get; set; }
        public object[] Params { get; set; }
        public string ChatText
        {
            get
            {
                string _ReturnString = string.Empty;

                // A null or unrecognized NoticeType yields an empty string.
                if (NoticeType != null)
                {
                    switch (NoticeType)
                    {
                        case "RoomCreated":
                            {
                                _ReturnString = LocalizationDataRepository.TranslateText("Text/Guild/System/Create");
                                break;
                            }
                        case "Join":
                            {
                                // Params is passed as the whole argument array, so its elements
                                // fill the template's placeholders in order; a null Params makes
                                // string.Format throw.
                                _ReturnString = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/Guild/System/Join"), Params);
                                break;
                            }
                        case "Quit":
                            {
                                _ReturnString = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/Guild/System/Quit"), Params);
                                break;
                            }
                        case "Kick":
                            {
                                _ReturnString = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/Guild/System/Kick"), Params);
                                break;
                            }
                        // The four grade names share one branch that fills the ChangeGrade
                        // template with Params[0] and the translated grade name; for "Elder" the
                        // key becomes "Text/Guild/Grade/Elder". Params must hold at least one
                        // element here, or indexing throws.
                        case "Member":
                        case "Elder":
                        case "CoLeader":
                        case "Leader":
                            {
                                _ReturnString = string.Format(
                                         KoreanFormatter.CurrentInfo,
                                         LocalizationDataRepository.TranslateText("Text/Guild/System/ChangeGrade"),
                                         Params[0],
                                         LocalizationDataRepository.TranslateText(string.Format("Text/Guild/Grade/{0}", NoticeType)));
                                break;
                            }
                        case "LevelUp":
                            {
                                // Unlike ChatData_GuildLevelUp, the level comes from Params
                                // instead of a typed field.
                                _ReturnString = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/Guild/System/GuildLevelUp"), Params);
                                break;
                            }
                    }
                }

                return _ReturnString;
            }

            set { }
        }
        public long ChatIndex { get; set; }
    }
}
