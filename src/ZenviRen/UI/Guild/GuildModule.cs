/*
 * Drives the guild screen from server data. On registration it reads the user's guild, and every
 * later answer that carries a guild passes through SetGuild, which renews the cached GuildInfo,
 * its GuildDetailData and the static red-dot flags before the current tab is shown again. Handler
 * methods turn the screen's messages into rpc calls; request handlers fill the request's fields
 * and reply once the server answers. Chat is read as a growing window whose size is chatCount. The
 * sort and filter choices are kept in fields, so the card request list can be rebuilt on each
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using IxmeZa;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine;
using ZenviRen.Protocol;
using ZenviRen.UI.DeckEditor;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Guild
{
    /// <summary>
    /// The guild screen (state Guild): the user's guild from the server, shown by tab (chat, info,
    /// level) or, outside a guild, the search; the screen's requests (create, apply, leave,
    /// manage members and settings, chat, card requests and support) go to the server and their
    /// answer is shown again.
    /// </summary>
    public class GuildModule : Module
    {
        /// <summary>
        /// The guild's red dots: a member's card request this user can support, join requests
        /// waiting for a manager.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Set by ReadChat: true when a card request in the last chat read is one this user can
            /// support (see IsSupportable), and cleared by SetGuild when the user has no guild.
            /// </summary>
            DonateCard,
            /// <summary>
            /// Set by SetGuild: true when the guild holds at least one join request.
            /// </summary>
            NeedApprove,
            /// <summary>
            /// Not a flag: its value is the number of flags and sizes Guild_State.
            /// </summary>
            Max,
        }

        /// <summary>
        /// Static, so other code can read the red dots through it; indexed by (int)State, and each
        /// write here is followed by an UpdateJoinRequestReddotUI message.
        /// </summary>
        public static bool[] Guild_State = new bool[(int)State.Max];

        /// <summary>
        /// Lines asked for by a first chat read, and the lines each step back in the chat adds to
        /// chatCount.
        /// </summary>
        const int CHAT_READ_COUNT = 30;
        /// <summary>
        /// Cards per row of the request card list, so for example 10 cards give rows of 4, 4 and 2.
        /// </summary>
        const int REQUEST_CARDS_PER_ROW = 4;

        [Injection]
        private RPCModule rpc;
        [Injection]
        private ServerDataModule serverData;

        #region Scene
        [SceneObject("GuildMain Canvas/GuildStartUI")]
        private GuildStartUI startUI;
        [SceneObject("GuildMain Canvas/GuildSearchUI")]
        private GuildSearchUI searchUI;
        [SceneObject("GuildMain Canvas/GuildChatUI")]
        private GuildChatUI chatUI;
        [SceneObject("GuildMain Canvas/GuildChatUI/ScrollRect")]
        private GuildChatScrollRect chatScrollRect;
        [SceneObject("GuildMain Canvas/GuildInfoUI")]
        private GuildInfoUI infoUI;
        [SceneObject("GuildMain Canvas/GuildLevelUI")]
        private GuildLevelUI levelUI;
        [SceneObject("GuildPopup Canvas/GuildCreatePopup")]
        private GuildCreatePopup createPopup;
        [SceneObject("GuildPopup Canvas/GuildEtcPopup")]
        private GuildEtcPopup etcPopup;
        [SceneObject("GuildPopup Canvas/GuildGradePopup")]
        private GuildGradePopup gradePopup;
        [SceneObject("GuildPopup Canvas/MemberGradePopup")]
        private MemberGradePopup memberGradePopup;
        [SceneObject("GuildPopup Canvas/GuildInfoPopup")]
        private GuildInfoPopup infoPopup;
        [SceneObject("GuildPopup Canvas/GuildJoinPopup")]
        private GuildJoinPopup joinPopup;
        [SceneObject("GuildPopup Canvas/GuildJoinRequestPopup")]
        private GuildJoinRequestPopup joinRequestPopup;
        [SceneObject("GuildPopup Canvas/GuildNoticePopup")]
        private GuildNoticePopup noticePopup;
        [SceneObject("GuildPopup Canvas/GuildOptionPopup")]
        private GuildOptionPopup optionPopup;
        [SceneObject("GuildPopup Canvas/SelectLocationPopup")]
        private SelectLocationPopup selectLocationPopup;
        [SceneObject("GuildPopup Canvas/RequestCardListPopup")]
        private RequestCardListPopup requestCardListPopup;
        [SceneObject("GuildPopup Canvas/CardRequestAndSupportPopup")]
        private CardRequestAndSupportPopup cardRequestAndSupportPopup;
        [SceneObject("GuildPopup Canvas/SupportedCardListPopup")]
        private SupportedCardListPopup supportedCardListPopup;
        #endregion

        /// <summary>
        /// The server's copy of the user's guild, null outside a guild; it is written only in
        /// SetGuild, which keeps detailData in step with it.
        /// </summary>
        private GuildInfo guild;
        private GuildDetailData detailData;
        /// <summary>
        /// The tab last chosen, which ShowTab shows again after every guild refresh.
        /// </summary>
        private GuildTabUI.Tab currentTab;
        /// <summary>
        /// The number of newest chat lines asked of the server. It is reset to CHAT_READ_COUNT by a
        /// fresh read, raised by CHAT_READ_COUNT for each page back, and raised by one for each
        /// line posted or card requested, so a later read still covers the lines already on screen.
        /// </summary>
        private int chatCount;
        /// <summary>
        /// The sort and filter of the request card list. They are kept across openings of its popup
        /// and replaced by the sort and filter messages.
        /// </summary>
        private SortType sortType = SortType.Rarity;
        private FilterData filterData = FilterData.None;
        private List<GuildLocationData> locationDataList;

        public override void OnRegistered()
        {
            base.OnRegistered();

            // When loading gives null, an empty list is used instead, so GetLocationList can
            // always hand a list over and then answers false.
            locationDataList = BundleResources.LoadEncodedJson<List<GuildLocationData>>("Data/GuildLocationData") ?? new List<GuildLocationData>();
            // The guild is read once at registration; JoiningGuild then tells the screen whether
            // the user is in a guild, with IsJoin false when the server returns no guild.
            rpc.Guild.ReadMyGuildAsync(result =>
            {
                SetGuild(result.guild);
                new GuildMessage.JoiningGuild { IsJoin = guild != null }.Dispatch();
            }, OnError);
        }

        #region Guild
        [Handler]
        private void OnHandle(GuildMessage.ChangeTab msg)
        {
            // Outside a guild ShowTab returns at once, so the tab is only remembered until a guild
            // is set.
            currentTab = msg.Tab;
            ShowTab();
        }

        [Handler]
        private void OnHandle(GuildMessage.Call_CreateGuildPopup msg)
        {
            // A missing gold entry counts as zero, and only the free part of the gold goes to the
            // popup.
            var gold = serverData.User.Money.ReadByKey(MoneyType.Gold);
            new GuildCreatePopup.Show { Gold = gold == null ? 0 : gold.free }.Dispatch();
        }

        [RequestHandler]
        private void OnRequest(GuildMessage.CreateGuild req)
        {
            // On success the reply goes out before Join, so the requester learns of success before
            // JoiningGuild is dispatched. This is the only request here that also replies on
            // failure, with IsSuccess false after the error is logged.
            rpc.Guild.CreateAsync(req.GuildName, ToOption(req.CreateData), result =>
            {
                req.IsSuccess = true;
                req.Reply();
                Join(result.guild);
            }, error =>
            {
                OnError(error);
                req.IsSuccess = false;
                req.Reply();
            });
        }

        [RequestHandler]
        private void OnRequest(GuildMessage.RequestSearchedGuildList req)
        {
            // Each found guild is converted as the user's own guild is. On failure the error is
            // only logged and no reply is sent.
            rpc.Guild.SearchAsync(req.GuildName, result =>
            {
                req.SearchedDataList = result.guilds.Select(ToDetailData).ToList();
                req.Reply();
            }, OnError);
        }

        [RequestHandler]
        private void OnRequest(GuildMessage.RequestRecommendGuild req)
        {
            // The same search with an empty name yields the recommended guilds.
            rpc.Guild.SearchAsync(string.Empty, result =>
            {
                req.RecommendDataList = result.guilds.Select(ToDetailData).ToList();
                req.Reply();
            }, OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.Call_GuildJoinPopup msg)
        {
            new GuildJoinPopup.Show { GuildBasicData = msg.GuildBasicData }.Dispatch();
        }

        /// <summary>
        /// A public guild takes the user at once; a private one gets the application.
        /// </summary>
        [Handler]
        private void OnHandle(GuildMessage.ApplyGuild msg)
        {
            // The guild ID is kept as a string in GuildBasicData and parsed back to long here; a
            // null introduction is sent as an empty string, and an answer without a guild leaves
            // the screen as it is.
            rpc.Guild.ApplyAsync(long.Parse(msg.GuildBasicData.ID), msg.IntroduceText ?? string.Empty, result =>
            {
                if (result.guild != null)
                    Join(result.guild);
            }, OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.LeaveGuild msg)
        {
            // Leaving and disbanding both end in Quit, which clears the guild and dispatches
            // JoiningGuild with IsJoin false.
            rpc.Guild.LeaveAsync(result => Quit(), OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.DisbandGuild msg)
        {
            rpc.Guild.DisbandAsync(result => Quit(), OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.Call_GuildEtcPopup msg)
        {
            // MyMemberData is the user's own row of the member list, passed along with the guild's
            // details.
            new GuildEtcPopup.Show { DetailData = detailData, MyMemberData = MyMemberData() }.Dispatch();
        }

        [Handler]
        private void OnHandle(GuildMessage.Call_GuildGradePopup msg)
        {
            new GuildGradePopup.Show { DetailData = detailData, MyMemberData = MyMemberData() }.Dispatch();
        }

        [Handler]
        private void OnHandle(GuildMessage.Call_GuildJoinRequestPopup msg)
        {
            new GuildJoinRequestPopup.Show { JoinRequestDataList = JoinRequestDataList() }.Dispatch();
        }

        [Handler]
        private void OnHandle(GuildMessage.Call_GuildOptionPopup msg)
        {
            new GuildOptionPopup.Show { DetailData = detailData }.Dispatch();
        }

        [Handler]
        private void OnHandle(GuildMessage.AcceptJoin msg)
        {
            // Accepting and rejecting both end in OnJoinRequestAnswered, which redraws the tab and
            // the open request list from the guild the server returns.
            rpc.Guild.AnswerJoinAsync(msg.UserName, true, result => OnJoinRequestAnswered(result.guild), OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.RejectJoin msg)
        {
            rpc.Guild.AnswerJoinAsync(msg.UserName, false, result => OnJoinRequestAnswered(result.guild), OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.ChangeGuildOptionData msg)
        {
            rpc.Guild.ChangeOptionAsync(ToOption(msg.OptionData), result => ShowGuild(result.guild), OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.ChangeGuildNotice msg)
        {
            // Only the notice changes: the current options are converted back and sent whole, with
            // the new notice set in them.
            var option = ToOption(detailData.OptionData);
            option.notice = msg.Notice;
            rpc.Guild.ChangeOptionAsync(option, result => ShowGuild(result.guild), OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.ChangeMemberGrade msg)
        {
            // The grade is sent as its enum name; the answer redraws the tab and the grade popup.
            rpc.Guild.ChangeGradeAsync(msg.MemberData.CharacterName, msg.MemberData.Grade.ToString(), result => OnMembersChanged(result.guild), OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.KickMember msg)
        {
            rpc.Guild.KickAsync(msg.MemberName, result => OnMembersChanged(result.guild), OnError);
        }

        [Handler]
        private bool OnQuery(GuildMessage.GetLocationList query)
        {
            // The list is handed over even when empty; the return value tells whether any location
            // is known.
            query.LocationDataList = locationDataList;
            return locationDataList.Count > 0;
        }
        #endregion

        #region Chat
        [RequestHandler]
        private void OnRequest(GuildMessage.RequestChatDataList req)
        {
            // A fresh read starts the window again at CHAT_READ_COUNT lines.
            chatCount = CHAT_READ_COUNT;
            ReadChat(req, list => req.ChatDataList = list);
        }

        /// <summary>
        /// The lines held and as many older ones.
        /// </summary>
        [RequestHandler]
        private void OnRequest(GuildMessage.RequestPrevChatDataList req)
        {
            // The whole window is read again, not only the older part: after a first read of 30
            // lines, one page back asks for 60 and the next for 90.
            chatCount += CHAT_READ_COUNT;
            ReadChat(req, list => req.ChatDataList = list);
        }

        [Handler]
        private void OnHandle(GuildMessage.SendChatData msg)
        {
            // The posted line goes to the chat view at once, and chatCount grows by one so the
            // window still reaches the oldest line shown.
            rpc.GuildChat.PostAsync(msg.ChatData.ChatText, result =>
            {
                chatCount++;
                new GuildMessage.ReceiveChatData { ChatData = ToChatData(result.chat) }.Dispatch();
            }, OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.Call_RequestCardListPopup msg)
        {
            // Opens the popup with the kept sort and filter and a freshly built card list; the
            // guild's level is read from guild.
            new RequestCardListPopup.Show
            {
                GuildLevel = guild.level,
                SortType = sortType,
                FilterData = filterData,
                DataList = RequestCardDataList(),
            }.Dispatch();
        }

        [Handler]
        private void OnHandle(CardSortPopup.Sort msg)
        {
            // The popup's list is rebuilt with the new choice; outside a guild the choice is only
            // stored.
            sortType = msg.SortType;
            UpdateRequestCardList();
        }

        [Handler]
        private void OnHandle(CardFilterPopup.ApplyFilter msg)
        {
            filterData = msg.FilterData;
            UpdateRequestCardList();
        }

        /// <summary>
        /// A card of the rarity can be asked for at the guild's level.
        /// </summary>
        [Handler]
        private bool OnQuery(GuildMessage.CardRequestable query)
        {
            // A rarity counts only when the level's request list gives it a count above zero;
            // outside a guild the answer is false.
            return guild != null && LevelData().CardRequestList.Any(x => x.CardRarity == query.CardRarity && x.Count > 0);
        }

        [Handler]
        private void OnHandle(GuildMessage.RequestCard msg)
        {
            // The card goes by its raw name. The request's chat line is shown at once, and the
            // running request is read again from user data for the chat's request row.
            rpc.GuildChat.RequestCardAsync(msg.CardRow.cardName.RawValue, result =>
            {
                chatCount++;
                new GuildMessage.ReceiveChatData { ChatData = ToChatData(result.chat) }.Dispatch();
                new GuildChatUI.UpdateCardRequestRow { CardRequestRow = CardRequestRow() }.Dispatch();
            }, OnError);
        }

        [Handler]
        private void OnHandle(GuildMessage.SupportCard msg)
        {
            // The answer replaces the chat item at the same index, so its count and supporters are
            // shown anew.
            rpc.GuildChat.SupportCardAsync(msg.UserID, msg.ChatIndex, msg.CardName, result =>
            {
                new GuildMessage.UpdateChatItem { ChatIndex = msg.ChatIndex, ChatData = ToChatData(result.chat) }.Dispatch();
            }, OnError);
        }
        #endregion

        private void ReadChat(RequestBase req, Action<List<IChatData>> setList)
        {
            // Shared by the first read and paging. It reads chatCount lines, works out the
            // DonateCard dot from the card requests among them, and hands the list to setList
            // before replying, so the requester finds ChatDataList filled.
            rpc.GuildChat.ReadAsync(chatCount, result =>
            {
                var list = result.chats.Select(ToChatData).ToList();
                Guild_State[(int)State.DonateCard] = list.OfType<ChatData_RequestCard>().Any(IsSupportable);
                new GuildMessage.UpdateJoinRequestReddotUI().Dispatch();
                setList(list);
                req.Reply();
            }, OnError);
        }

        /// <summary>
        /// Join and Quit set the guild, then tell the screen whether the user is now in a guild.
        /// </summary>
        private void Join(GuildInfo joined)
        {
            SetGuild(joined);
            new GuildMessage.JoiningGuild { IsJoin = true }.Dispatch();
        }

        private void Quit()
        {
            SetGuild(null);
            new GuildMessage.JoiningGuild { IsJoin = false }.Dispatch();
        }

        /// <summary>
        /// Used after changes inside the guild: it renews the data and redraws the current tab.
        /// </summary>
        private void ShowGuild(GuildInfo updated)
        {
            SetGuild(updated);
            ShowTab();
        }

        /// <summary>
        /// Refreshes the screen, then the request popup's list, from the guild that was returned.
        /// </summary>
        private void OnJoinRequestAnswered(GuildInfo updated)
        {
            ShowGuild(updated);
            new GuildJoinRequestPopup.Update { JoinRequestDataList = JoinRequestDataList() }.Dispatch();
        }

        private void OnMembersChanged(GuildInfo updated)
        {
            ShowGuild(updated);
            new GuildGradePopup.Update { DetailData = detailData, MyMemberData = MyMemberData() }.Dispatch();
        }

        private void SetGuild(GuildInfo info)
        {
            guild = info;
            detailData = info == null ? null : ToDetailData(info);
            // Both red dots are renewed here: NeedApprove from the join requests, and DonateCard
            // cleared only when there is no guild; inside a guild it is left to ReadChat.
            Guild_State[(int)State.NeedApprove] = info != null && info.joinRequests.Count > 0;
            if (info == null)
                Guild_State[(int)State.DonateCard] = false;
            new GuildMessage.UpdateJoinRequestReddotUI().Dispatch();
        }

        private void ShowTab()
        {
            // Outside a guild there is no tab to show.
            if (guild == null)
                return;

            // Every tab view but the current one is hidden before it is shown; a tab outside the
            // switch leaves all three hidden.
            if (currentTab != GuildTabUI.Tab.Chat)
                new GuildChatUI.Hide().Dispatch();
            if (currentTab != GuildTabUI.Tab.Info)
                new GuildInfoUI.Hide().Dispatch();
            if (currentTab != GuildTabUI.Tab.Level)
                new GuildLevelUI.Hide().Dispatch();

            switch (currentTab)
            {
                case GuildTabUI.Tab.Chat:
                    // The chat view also gets the user's running card request, or null when there
                    // is none.
                    new GuildChatUI.Show { DetailData = detailData, CardRequestRow = CardRequestRow() }.Dispatch();
                    break;
                case GuildTabUI.Tab.Info:
                    new GuildInfoUI.Show { DetailData = detailData }.Dispatch();
                    break;
                case GuildTabUI.Tab.Level:
                    new GuildLevelUI.Show { DetailData = detailData }.Dispatch();
                    break;
            }
        }

        private void UpdateRequestCardList()
        {
            if (guild == null)
                return;
            new RequestCardListPopup.Update { SortType = sortType, FilterData = filterData, DataList = RequestCardDataList() }.Dispatch();
        }

        /// <summary>
        /// The user's cards of the rarities that can be asked for, sorted and filtered as chosen,
        /// REQUEST_CARDS_PER_ROW to a row.
        /// </summary>
        private List<RequestCardScrollData> RequestCardDataList()
        {
            // Gets the rarities with a request count above zero at the guild's level; cards with
            // no card data, or of another rarity, are dropped.
            var rarities = LevelData().CardRequestList.Where(x => x.Count > 0).Select(x => x.CardRarity).ToList();
            var cards = serverData.User.Card.ReadAll()
                .Where(x => { var data = CardDataRepository.GetCardData(x.cardName.RawValue); return data != null && rarities.Contains(data.rarity); })
                .ToList();
            // Filters first, then sorts what remains; both look up each card's data by its raw
            // name.
            CardListHelper.FilterCardList(ref cards, filterData, x => CardDataRepository.GetCardData(x.cardName.RawValue));
            CardListHelper.SortCardList(cards, sortType, x => CardDataRepository.GetCardData(x.cardName.RawValue), true);

            var rows = new List<RequestCardScrollData>();
            // Cuts the list into rows: with 9 cards, i takes 0, 4 and 8, giving rows of 4, 4 and
            // 1; with no cards there are no rows.
            for (int i = 0; i < cards.Count; i += REQUEST_CARDS_PER_ROW)
                rows.Add(new RequestCardScrollData { CardRowList = cards.Skip(i).Take(REQUEST_CARDS_PER_ROW).ToList() });
            return rows;
        }

        /// <summary>
        /// The user's card request while it runs.
        /// </summary>
        private CardRequestRow CardRequestRow()
        {
            var row = serverData.User.CardRequest.TryRead();
            // A request whose expire time is not later than now counts as ended and gives null.
            return row != null && row.expire > Now() ? row : null;
        }

        private Data.GuildLevelData LevelData()
        {
            Data.GuildLevelData data;
            // A level missing from the table falls back to the first entry the dictionary
            // enumerates; guild must be set, since its level is read.
            return GuildDataRepository.GuildLevelDataDic.TryGetValue(guild.level, out data) ? data : GuildDataRepository.GuildLevelDataDic.First().Value;
        }

        private GuildMemberScrollData MyMemberData()
        {
            // Null when no member is marked as the user.
            return detailData.MemberList.FirstOrDefault(x => x.IsMyData);
        }

        private List<GuildJoinRequestScrollData> JoinRequestDataList()
        {
            // The request's leader name fills CharacterImg, as it does for members.
            return guild.joinRequests.Select(x => new GuildJoinRequestScrollData
            {
                UserID = x.userId,
                Level = x.level,
                CharacterName = x.userName,
                CharacterImg = x.leaderName,
                Introduce = x.introduce,
            }).ToList();
        }

        private bool IsSupportable(ChatData_RequestCard data)
        {
            // Supportable only when another user made the request, this user is not yet among its
            // supporters, the user holds the card with extra above zero, the count is below its
            // maximum, and it has not expired. For example, count 2 of 3 with one extra copy
            // passes, while 3 of 3 does not.
            return !data.IsMyReqeust && data.Dominateable && data.CardRow != null && data.CardRow.extra > 0
                && data.Count < data.MaxCount && data.Expire > Now();
        }

        private GuildDetailData ToDetailData(GuildInfo info)
        {
            // The ID becomes a string, and the server's option and grade strings become enums
            // through EnumEx.Parse.
            var data = new GuildDetailData
            {
                BasicData = new GuildBasicData { ID = info.guildId.ToString(), GuildName = info.name },
                OptionData = new GuildOptionData
                {
                    EmblemName = info.option.emblemName,
                    Notice = info.option.notice,
                    Location = info.option.location,
                    LimitType = EnumEx.Parse<LimitType>(info.option.limitType, false),
                    OpenType = EnumEx.Parse<OpenType>(info.option.openType, false),
                    MinLimitLevel = info.option.minLimitLevel,
                    MaxLimitLevel = info.option.maxLimitLevel,
                },
                GuildLevel = info.level,
                GuildExp = info.exp,
                MaxExp = info.maxExp,
                MemberCount = info.members.Count,
                MaxMember = info.maxMember,
                WeeklySurpport = info.weeklySupport,
            };
            foreach (var member in info.members)
            {
                // The member whose grade parses as Leader names the guild master; with several,
                // the last one is kept, and with none, GuildMasterName is not set.
                var grade = EnumEx.Parse<Grade>(member.grade, false);
                if (grade == Grade.Leader)
                    data.GuildMasterName = member.userName;
                // IsMyData marks the user's own row by comparing user IDs, which MyMemberData
                // relies on.
                data.MemberList.Add(new GuildMemberScrollData
                {
                    UserID = member.userId,
                    CharacterName = member.userName,
                    CharacterImg = member.leaderName,
                    Level = member.level,
                    Grade = grade,
                    IsOnline = member.isOnline,
                    SupportPoint = member.supportPoint,
                    LastLogoutTime = member.lastLogoutTime,
                    IsMyData = member.userId == serverData.UserId,
                });
            }
            return data;
        }

        /// <summary>
        /// The reverse of the option part of ToDetailData: enums go back as their names.
        /// </summary>
        private static GuildOption ToOption(GuildOptionData data)
        {
            return new GuildOption
            {
                emblemName = data.EmblemName,
                notice = data.Notice,
                location = data.Location,
                limitType = data.LimitType.ToString(),
                openType = data.OpenType.ToString(),
                minLimitLevel = data.MinLimitLevel,
                maxLimitLevel = data.MaxLimitLevel,
            };
        }

        private IChatData ToChatData(GuildChatEntry entry)
        {
            // The entry's type string picks the item. Notice and RequestCard get their own kinds,
            // and anything else is a plain chat line, marked Chat_Me when the user wrote it.
            switch (entry.type)
            {
                case "Notice":
                    // Missing notice parameters become an empty array.
                    return new ChatData_Notice
                    {
                        ChatType = ChatType.Notice,
                        NoticeType = entry.noticeType,
                        Params = (entry.noticeParams ?? new List<string>()).ToArray<object>(),
                        ChatIndex = entry.chatIndex,
                    };
                case "RequestCard":
                    // CardRow is the user's own copy of the requested card, looked up by its raw
                    // name. Dominateable is true when supporters is null or lacks this user, and
                    // IsSupportable requires it.
                    return new ChatData_RequestCard
                    {
                        ChatType = ChatType.Request_Card,
                        ChatText = string.Empty,
                        ChatIndex = entry.chatIndex,
                        UserId = entry.userId,
                        UserName = entry.userName,
                        CardName = entry.cardName,
                        Count = entry.count,
                        MaxCount = entry.maxCount,
                        CardRow = serverData.User.Card.ReadByKey(EnumImpl<CardName>.FromRawValue(entry.cardName)),
                        Expire = entry.expire,
                        IsMyReqeust = entry.userId == serverData.UserId,
                        Dominateable = entry.supporters == null || !entry.supporters.Contains(serverData.UserId),
                    };
                default:
                    return new ChatData_Chat
                    {
                        ChatType = entry.userId == serverData.UserId ? ChatType.Chat_Me : ChatType.Chat,
                        CharacterName = entry.userName,
                        CharacterIconName = entry.leaderName,
                        ChatText = entry.text,
                        dateTime = entry.time,
                        ChatIndex = entry.chatIndex,
                    };
            }
        }

        private static Timestamp Now()
        {
            // The current UTC time as a Timestamp, compared with the expire times of requests.
            return Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
        }

        private void OnError(LogicError error)
        {
            // Only logs the error. Apart from CreateGuild, a failed call sends no reply and leaves
            // the screen as it is.
            Trace.Error("Guild is Failed:" + error.msg);
        }
    }
}
