using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Data;
using ZenviRen.UI.MainMenu;
using static ZenviRen.Data.DB;

namespace ZenviRen.ReddotIndicator
{
    /// <summary>
    /// The red dots ("new" marks) of the game's contents. Each content's mark is kept per user
    /// (PlayerPrefsModule) and set by UpdateIndicatorMessage from the module that owns the
    /// content; the four bottom-menu marks (Mission, DeckEditor, Guild, Shop) show whether any
    /// content of their group has its mark on. ReddotLoader fills the marks at the main menu.
    /// </summary>
    public class ReddotIndicatorModule : Module
    {
        /// <summary>
        /// The StatusSelector states of a mark.
        /// </summary>
        public const string NEW_MARK_ON = "NewMarkOn";
        public const string NEW_MARK_OFF = "NewMarkOff";

        const string CONTENT_KEY_PREFIX = "Indicator_";
        const string LEADER_KEY_PREFIX = "Indicator_Leader_";
        const string FRIEND_REQUEST_RECEIVED = "i";

        public class ReddotIndicatorData
        {
            public Dictionary<IndicatorData, bool> ContentStatus = new Dictionary<IndicatorData, bool>();
            public Dictionary<IndicatorData, bool> GuildStatus = new Dictionary<IndicatorData, bool>();
            public HashSet<string> NewLeaders = new HashSet<string>();
        }

        [Injection]
        PlayerPrefsModule playerPrefsModule;
        [Injection]
        ServerDataModule serverData;

        public ReddotIndicatorData IndicatorData { get; private set; } = new ReddotIndicatorData();

        public void InitModule()
        {
            IndicatorData = new ReddotIndicatorData();
        }

        /// <summary>
        /// Every mark off, saved marks included.
        /// </summary>
        public void Reset()
        {
            foreach (var type in IndicatorData.ContentStatus.Keys.ToList())
                SetContentStatus(type, false);
            IndicatorData.GuildStatus.Clear();
            IndicatorData.NewLeaders.Clear();
            playerPrefsModule.DeleteAll(key => key.Contains(LEADER_KEY_PREFIX));
        }

        public string CreateContentIndicatorKey(IndicatorData type)
        {
            return CONTENT_KEY_PREFIX + type;
        }

        public bool GetContentStatus(IndicatorData type)
        {
            bool status;
            return IndicatorData.ContentStatus.TryGetValue(type, out status) && status;
        }

        public void SetGuildModuleState(IndicatorData type, bool state)
        {
            IndicatorData.GuildStatus[type] = state;
        }

        /// <summary>
        /// A bottom-menu mark is on while any content of its group has its mark on.
        /// </summary>
        public void CheckBottomMenuIndicatorStatus(IndicatorData bottomType)
        {
            bool value = IndicatorData.ContentStatus.Any(status => status.Value && !status.Key.IsBottomMenuType() && status.Key.GetBottomMenuType() == bottomType);
            IndicatorData.ContentStatus[bottomType] = value;

            new ReddotMessage.SetBottomMenuIndictorCall
            {
                IndicatorType = bottomType,
                Type = bottomType.ConvertIndicatorDataToBottomButtonType(),
                Value = value,
            }.Dispatch();
        }

        /// <summary>
        /// A card the user got and hasn't looked at yet.
        /// </summary>
        public bool GetCardIndicatorStatus(string cardName)
        {
            if (serverData.User == null)
                return false;
            var name = EnumImpl<CardName>.FromRawValue(cardName);
            return serverData.User.Card.ReadByKey(name) != null && serverData.User.SeenCard.ReadByKey(name) == null;
        }

        /// <summary>
        /// A card that can level up now: the extra copies the next level takes, and the gold.
        /// </summary>
        public bool GetCardEnhanceIndicatorStatus(string cardName, int requiredGold)
        {
            if (serverData.User == null)
                return false;
            var card = serverData.User.Card.ReadByKey(EnumImpl<CardName>.FromRawValue(cardName));
            var cardData = CardDataRepository.GetCardData(cardName);
            if (card == null || cardData == null)
                return false;

            var gold = new MoneyModule.GetMoneyQuery(MoneyType.Gold.RawValue);
            return gold.Query() && gold.Money >= requiredGold
                && card.extra >= CardLevelUpRepository.GetRequiredCount(cardData.rarity, card.level);
        }

        #region Loading

        /// <summary>
        /// The marks whose truth is in the server data or in a module are read again; the others
        /// keep their saved state until their module reports.
        /// </summary>
        public void UpdateDailyMissionIndicator() { ShowSavedStatus(Data.IndicatorData.DailyMission); }

        public void UpdateAttendanceIndicatorStatus()
        {
            var attendanceCheckModule = GameSystem.FindModule<AttendanceCheckModule>();
            if (attendanceCheckModule != null)
                SetContentStatus(Data.IndicatorData.AttendanceCheck, attendanceCheckModule.HasNotReceivedReward());
        }

        public void UpdateMailIndicatorStatus() { new ReddotMessage.MailBoxReddotCall().Dispatch(); }

        public void UpdateFriendIndicatorStatus()
        {
            if (serverData.User == null)
                return;
            SetContentStatus(Data.IndicatorData.Friend, serverData.User.FriendRequest.ReadAll().Any(row => row.status == FRIEND_REQUEST_RECEIVED));
        }

        public void UpdateGuildIndicatorStatus() { new ReddotMessage.UpdateGuildReddotCall().Dispatch(); }
        public void UpdateGuildJoinRequestIndicatorStatus() { new ReddotMessage.UpdateGuildJoinRequestReddotCall().Dispatch(); }
        public void UpdateGuildChatIndicatorStatus() { ShowSavedStatus(Data.IndicatorData.GuildChat); }
        public void UpdateGuildCardRequestableIndicatorStatus() { new ReddotMessage.UpdateGuildCardRequestReddotCall().Dispatch(); }

        public void UpdateCardIndicatorStatus()
        {
            if (serverData.User == null)
                return;
            SetContentStatus(Data.IndicatorData.NewCard, serverData.User.Card.ReadAll().Any(row => GetCardIndicatorStatus(row.cardName.RawValue)));
        }

        /// <summary>
        /// The leaders got and not looked at yet, as saved.
        /// </summary>
        public void LoadLeaderIndicatorStatus()
        {
            IndicatorData.NewLeaders.Clear();
            if (serverData.User == null)
                return;
            foreach (var leader in serverData.User.Leader.ReadAll())
            {
                if (playerPrefsModule.GetBool(LEADER_KEY_PREFIX + leader.leaderName.RawValue))
                    IndicatorData.NewLeaders.Add(leader.leaderName.RawValue);
            }
        }

        public void CheckAndUpdateShopIndicator() { new ReddotMessage.UpdateShopCall().Dispatch(); }
        public void UpdateNoticeIndicatorStatus() { new ReddotMessage.UpdateNoticeIndicatrStatus().Dispatch(); }
        public void UpdateCollectionIndicatorStatus() { ShowSavedStatus(Data.IndicatorData.NewCardBook); }
        public void UpdateTrialIndicatorStatus() { ShowSavedStatus(Data.IndicatorData.Operation); }
        public void UpdateChallengeIndicatorStatus() { ShowSavedStatus(Data.IndicatorData.Challenge); }
        public void UpdateArenaIndicatorStatus() { ShowSavedStatus(Data.IndicatorData.AdvancedArena); }
        public void UpdateSpecialOpsIndicatorStatus() { new ReddotMessage.UpdateSpecialOpsReddotCall().Dispatch(); }
        public void UpdateDailyStageIndicatorStatus() { ShowSavedStatus(Data.IndicatorData.DailyStage); }

        #endregion

        [Handler]
        void OnHandle(ReddotMessage.UpdateIndicatorMessage msg)
        {
            SetContentStatus(msg.Type, msg.IsIndicate);
        }

        [Handler]
        void OnHandle(ReddotMessage.CheckBottomMenuIndicatorMessage msg)
        {
            if (msg.Type.IsBottomMenuType())
                CheckBottomMenuIndicatorStatus(msg.Type);
        }

        /// <summary>
        /// The cards got so far count as looked at.
        /// </summary>
        [Handler]
        void OnHandle(ReddotMessage.RemoveCardIndicatorMessage msg)
        {
            SetContentStatus(Data.IndicatorData.NewCard, false);
        }

        [Handler]
        void OnHandle(ReddotMessage.RemoveLeaderIndicatorMessage msg)
        {
            IndicatorData.NewLeaders.Clear();
            playerPrefsModule.DeleteAll(key => key.Contains(LEADER_KEY_PREFIX));
        }

        /// <summary>
        /// Sets and saves the content's mark, then the mark of its bottom-menu group.
        /// </summary>
        void SetContentStatus(IndicatorData type, bool value)
        {
            IndicatorData.ContentStatus[type] = value;
            if (type.IsGuildType())
                IndicatorData.GuildStatus[type] = value;

            if (type.IsBottomMenuType())
                return;

            playerPrefsModule.SetBool_Reddot(CreateContentIndicatorKey(type), value);
            CheckBottomMenuIndicatorStatus(type.GetBottomMenuType());
        }

        void ShowSavedStatus(IndicatorData type)
        {
            CheckBottomMenuIndicatorStatus(type.GetBottomMenuType());
        }
    }

    /// <summary>
    /// The groups of the marks: the bottom menu has one mark per group.
    /// </summary>
    public static class IndicatorDataExtMethod
    {
        public static bool IsBottomMenuType(this IndicatorData type)
        {
            return type == IndicatorData.Mission || type == IndicatorData.DeckEditor || type == IndicatorData.Guild || type == IndicatorData.Shop;
        }

        public static bool IsGuildType(this IndicatorData type)
        {
            return type >= IndicatorData.GuildJoin && type <= IndicatorData.GuildCardRequestable;
        }

        public static bool IsShopType(this IndicatorData type)
        {
            return type >= IndicatorData.ShopItemUpdated && type <= IndicatorData.ShopFreeBoosterPackAvaliable;
        }

        public static bool IsDeckEditorType(this IndicatorData type)
        {
            return type >= IndicatorData.NewCardBook && type <= IndicatorData.NewCard;
        }

        /// <summary>
        /// The bottom-menu group of a content; a bottom-menu type is its own group.
        /// </summary>
        public static IndicatorData GetBottomMenuType(this IndicatorData type)
        {
            if (type.IsBottomMenuType())
                return type;
            if (type.IsGuildType())
                return IndicatorData.Guild;
            if (type.IsShopType())
                return IndicatorData.Shop;
            if (type.IsDeckEditorType())
                return IndicatorData.DeckEditor;
            return IndicatorData.Mission;
        }

        /// <summary>
        /// The home (Mission) button stands for the battle modes as well.
        /// </summary>
        public static IndicatorData ConvertBottomButtonTypeToIndicatorData(this ButtonType type)
        {
            switch (type)
            {
                case ButtonType.DeckEditor:
                    return IndicatorData.DeckEditor;
                case ButtonType.Community:
                    return IndicatorData.Guild;
                case ButtonType.Shop:
                    return IndicatorData.Shop;
                default:
                    return IndicatorData.Mission;
            }
        }

        public static ButtonType ConvertIndicatorDataToBottomButtonType(this IndicatorData type)
        {
            switch (type)
            {
                case IndicatorData.DeckEditor:
                    return ButtonType.DeckEditor;
                case IndicatorData.Guild:
                    return ButtonType.Community;
                case IndicatorData.Shop:
                    return ButtonType.Shop;
                default:
                    return ButtonType.Mission;
            }
        }
    }
}
