/*
 * Groups the message types the guild screens exchange, each nested in GuildMessage. Types based on
 * MessageBase carry plain events and payloads. Those based on RequestBase or QueryBase also mark
 * answer fields with [Reply] or [QueryReply], kept apart from the fields the sender fills. Several
 * are sent from the guild UI shown here, such as AcceptJoin and RejectJoin from join-request rows
 * and Call_GuildEtcPopup from the level page's etc button.
 */
using ZenviRen.Protocol;
using System.Collections.Generic;
using Melvezo;
using EvtaRel;

namespace ZenviRen.UI.Guild
{
    public class GuildMessage
    {
        public class ChangeTab : MessageBase
        {
            public GuildTabUI.Tab Tab;
        }

        /// <summary>
        /// Apart from Call_GuildJoinPopup, which carries the guild to join, these Call_ types have
        /// no fields, and the type alone names the popup to open.
        /// </summary>
        public class Call_GuildEtcPopup : MessageBase { }
        public class Call_GuildGradePopup : MessageBase { }
        public class Call_GuildJoinRequestPopup : MessageBase { }
        public class Call_GuildOptionPopup : MessageBase { }
        public class Call_GuildJoinPopup : MessageBase
        {
            public GuildBasicData GuildBasicData;
        }
        public class Call_RequestCardListPopup : MessageBase { }
        public class Call_CreateGuildPopup : MessageBase { }

        public class CreateGuild : RequestBase
        {
            public string GuildName;
            public GuildOptionData CreateData;

            /// <summary>
            /// The attribute applies to IsSuccess across the blank line, marking it as the reply,
            /// while GuildName and CreateData are the sender's input.
            /// </summary>
            [Reply]

            public bool IsSuccess;
        }

        public class ApplyGuild : MessageBase
        {
            public GuildBasicData GuildBasicData;
            public string IntroduceText;
        }

        public class LeaveGuild : MessageBase { }
        public class DisbandGuild : MessageBase { }

        /// <summary>
        /// Like RejectJoin and KickMember, this names the user by character name rather than by an
        /// id.
        /// </summary>
        public class AcceptJoin : MessageBase
        {
            public string UserName;
        }

        public class RejectJoin : MessageBase
        {
            public string UserName;
        }

        public class ChangeGuildOptionData : MessageBase
        {
            public GuildOptionData OptionData;
        }

        public class ChangeGuildNotice : MessageBase
        {
            public string Notice;
        }

        public class ChangeMemberGrade : MessageBase
        {
            public GuildMemberScrollData MemberData;
        }

        public class KickMember : MessageBase
        {
            public string MemberName;
        }

        public class RequestSearchedGuildList : RequestBase
        {
            public string GuildName;

            [Reply]
            public List<GuildDetailData> SearchedDataList;
        }

        public class RequestRecommendGuild : RequestBase
        {
            [Reply]
            public List<GuildDetailData> RecommendDataList;
        }

        public class RequestChatDataList : RequestBase
        {
            [Reply]
            public List<IChatData> ChatDataList;
        }

        public class RequestPrevChatDataList : RequestBase
        {
            [Reply]
            public List<IChatData> ChatDataList;
        }

        public class SendChatData : MessageBase
        {
            public IChatData ChatData;
        }

        public class RequestCard : MessageBase
        {
            public CardRow CardRow;
        }

        /// <summary>
        /// Unlike the name-keyed messages, support names the requester by UserID and the chat entry
        /// by ChatIndex.
        /// </summary>
        public class SupportCard : MessageBase
        {
            public long UserID;
            public long ChatIndex;
            public string CardName;
        }

        public class CardRequestable : QueryBase
        {
            public CardRarity CardRarity;
        }

        public class JoiningGuild : MessageBase
        {
            public bool IsJoin;
        }

        public class ReceiveChatData : MessageBase
        {
            public IChatData ChatData;
        }

        /// <summary>
        /// Chat items are removed and updated by their ChatIndex.
        /// </summary>
        public class RemoveChatItem : MessageBase
        {
            public long ChatIndex;
        }

        public class UpdateChatItem : MessageBase
        {
            public long ChatIndex;
            public IChatData ChatData;
        }

        /// <summary>
        /// Has no payload; GuildLevelUI handles it by refreshing its etc button's new mark.
        /// </summary>
        public class UpdateJoinRequestReddotUI : MessageBase { }
       
        public class UpdateCardRequestChat : MessageBase { }

        /// <summary>
        /// The location list comes back in the QueryReply field as code and name pairs.
        /// </summary>
        public class GetLocationList : QueryBase
        {
            [QueryReply]
            public List<GuildLocationData> LocationDataList;
        }

        public class SelectLocation : MessageBase
        {
            public string SelectedLocation;
        }
    }
}
