/*
 * Every request the client can make, named as a category prefix, an underscore and an action, with
 * values assigned implicitly in declaration order starting from Anonymous_NewEntityId = 0. Because
 * nothing is numbered by hand, inserting, removing or reordering any entry, test ones included,
 * changes the value of every entry after it.
 */
namespace ZenviRen.Protocol
{
    /// <summary>
    /// クライアントが要求する処理内容.
    /// </summary>
    public enum RPCActionType
    {
        /// <summary>
        /// 匿名ユーザー登録成功後エンティティID.
        /// </summary>
        Anonymous_NewEntityId,
        /// <summary>
        /// Anonymous entries cover user and name checks, version checks, user lookup, entry
        /// tickets, signup and session login.
        /// </summary>
        Anonymous_UserExists,
        Anonymous_IsAvailableName,
        /// <summary>
        /// バージョンのチェックと判定.
        /// </summary>
        Anonymous_IsAvailableVersion,
        Anonymous_GetServerVersion,
        Anonymous_FindUserId,
        Anonymous_SubmitEntryTicket,
        Anonymous_NewUser,
        Anonymous_LoginSession,

        /// <summary>
        /// Testing counterparts of Anonymous_NewUser and Anonymous_LoginSession.
        /// </summary>
        TestingAnonymous_NewUser,
        TestingAnonymous_LoginSession,

        /// <summary>
        /// Account entries cover profile changes, attendance, tutorial progress, withdrawal, stored
        /// prefs, event news and reward receipts.
        /// </summary>
        Account_ChangeUserName,
        Account_SetProfileImage,
        Account_Attend,
        Account_ReceiveAttendanceReward,
        Account_SetTutorialProgress,
        Account_Withdraw,
        Account_WritePlayerPrefs,
        Account_ReadEventNews,
        Account_ReceiveTenCouponItem,
        Account_ReceiveExtraExpReward,

		// テスト用の機能.
		Testing_EnforceSetLevelAndExp,
        /// <summary>
        /// The Testing_ block sits between the account and shop entries, so every value from
        /// Shop_ReadAll on depends on how many test entries it holds.
        /// </summary>
        Testing_AddMoney,
        Testing_ConsumeMoney,
        Testing_AddExp,
        Testing_DumpDocumentLog,
        Testing_AddBoosterTicket,
        Testing_AddAndUseBoosterTicket,
        Testing_AddAllLeader,
        Testing_ForceJoinGuild,
        Testing_AddGuildExp,
        Testing_IncreaseRankingPVPWin,
        Testing_IncreaseRankingPVPLose,
        Testing_IncreaseRankingArenaWin,
        Testing_IncreaseRankingArenaLose,
        Testing_ClearRankingPVPRecord,
        Testing_SetRankingPVPTier,
        Testing_IncreaseChallengeWin,
        Testing_IncreaseChallengeLose,
        Testing_SetChallengeScore,
        Testing_SetChallengeDailyWinCount,
        Testing_SetStoryProgress,
        Testing_SetStotyStars,
        Testing_AddLeader,
        Testing_RemoveLeader,
        Testing_ResetDailyMission,
        Testing_ForceResetTrial,
        Testing_DeliverInAppPurchaseData,
        Testing_ForceTimeoutLose,
        Testing_ForceRemoveCardRequest,
        Testing_ForceResetCardDonationCount,
        Testing_Block,
        Testing_Unblock,
        Testing_ForceRefreshShop,
        Testing_ClearShopPurchaseRecord,
        Testing_ClearCardGrind,
        Testing_ResetEventStage,
        Testing_ResetEventQuest,
        Testing_AddTemplateLocalizedMsg,
        Testing_RemoveLocalizedMsg,
        Testing_AddEventNews,
        Testing_RemoveEventNews,
        Testing_AddLiveNotice,
        Testing_TriggerLiveNotice,
        Testing_AddDailyMissionObjectiveCount,
        Testing_AddQuestObjectiveCount,
        Testing_CompleteQuest,
        Testing_ResetAttendance,
        Testing_AddAttendance,
        Testing_ResetRecentMatch,
        Testing_EnforceSetGuildLevelAndExp,
        Testing_SetDailyCardDonationCount,
        Testing_ForceReceiveDailyReward,
        Testing_ForceDummyUserJoinGuild,
        Testing_SendMail,
        Testing_ForceResetInfinity,

        /// <summary>
        /// Shop reads, refresh, purchases by gold or in-app payment, restore, a buyability check
        /// and entry.
        /// </summary>
        Shop_ReadAll,
        Shop_Refresh, 
        Shop_Buy,
        Shop_BuyCardByGold, 
        Shop_DeliverInAppPurchaseData,
        Shop_RestoreInAppPurchaseData,
        Shop_CheckBuyable,
        Shop_Enter,

        /// <summary>
        /// Story play lifecycle, plus AI practice, instant tickets, and trial and infinity resets
        /// and rankings.
        /// </summary>
        Story_Start,
        Story_Resume,
        Story_Finish,
        Story_Cancel,
        Story_StartAIPractice,
        Story_FinishAIPractice,
        Story_UseInstantTicket,
        Story_ResetTrial,
        Story_ResetInfinity,
        Story_ReadInfinityRanking,
        Story_ReadTopInfinityRanking,

        /// <summary>
        /// Card leveling, grinding and seen marks, followed by TestingCard_ entries that edit card
        /// holdings directly.
        /// </summary>
        Card_LevelUp,
        Card_GrindReworked,
        Card_GrindMaxLevel,
        Card_AddSeen,
        TestingCard_Add,
        TestingCard_Delete,
        TestingCard_SetLevel,
        TestingCard_SetCount,
        TestingCard_AddMany,
        TestingCard_AddAllCard,

        /// <summary>
        /// Deck add, delete, modify and rename.
        /// </summary>
        Deck_AddDeck,
        Deck_DeleteDeck,
        Deck_ModifyDeck,
        Deck_Rename,

        /// <summary>
        /// Invite, accept, reject, cancel and finish steps of a friend duel.
        /// </summary>
        FriendPVP_InviteDuel,
        FriendPVP_AcceptDuel,
        FriendPVP_RejectDuel,
        FriendPVP_CancelInvitation,
        FriendPVP_FinishDuel,

        /// <summary>
        /// In-room duel actions: sending actions, fetching executions, resuming, basic info,
        /// conceding and turn start.
        /// </summary>
        PVPRoom_AddDuelAction,
        PVPRoom_GetDuelExecution,
        PVPRoom_ResumeDuel,
        PVPRoom_GetPVPRoomBasicInfo,
        PVPRoom_Concede,
        PVPRoom_BeginPlayerTurn,

        /// <summary>
        /// Random matchmaking steps: wait, cancel, confirm and finish.
        /// </summary>
        InstantPVP_Wait,
        InstantPVP_Cancel,
        InstantPVP_Confirm,
        InstantPVP_FinishDuel,

        /// <summary>
        /// The same matchmaking steps as InstantPVP, plus an AI start and a queue check.
        /// </summary>
        RankingPVP_Wait,
        RankingPVP_Cancel,
        RankingPVP_Confirm,
        RankingPVP_StartAI,
        RankingPVP_FinishDuel,
        RankingPVP_IsInQueue,

        /// <summary>
        /// The RankingArena entries below repeated, with WriteDeck added first.
        /// </summary>
        LabArena_WriteDeck,
        LabArena_ReadSeasonInfo,
        LabArena_Wait,
        LabArena_Cancel,
        LabArena_Confirm,
        LabArena_FinishDuel,
        LabArena_IsInQueue,
        LabArena_ReadRanking,
        LabArena_ReadTopRanking,
        LabArena_ReceiveReward,
        LabArena_ReadRewardInfo,
        LabArena_ReadSeasonRecord,

        /// <summary>
        /// Season, queue, ranking and reward steps, matching LabArena except for WriteDeck.
        /// </summary>
        RankingArena_ReadSeasonInfo,
        RankingArena_Wait,
        RankingArena_Cancel,
        RankingArena_Confirm,
        RankingArena_FinishDuel,
        RankingArena_IsInQueue,
        RankingArena_ReadRanking,
        RankingArena_ReadTopRanking,
        RankingArena_ReceiveReward,
        RankingArena_ReadRewardInfo,
        RankingArena_ReadSeasonRecord,

        /// <summary>
        /// Friend list management, online list, candidate search and reading a friend's deck.
        /// </summary>
        Friend_InviteFriend,
        Friend_CancelInviteFriend,
        Friend_AcceptFriend,
        Friend_RejectFriend,
        Friend_DeleteFriend,
        Friend_SyncFriend,
        Friend_GetOnlineFriendList,
        Friend_RequestCandidates,
        Friend_ReadFriendDeck,

        /// <summary>
        /// Guild membership, administration, search and member-deck reads.
        /// </summary>
        Guild_Create,
        Guild_SetOption,
        Guild_RequestJoin,
        Guild_CancelRequestJoin,
        Guild_Disband,
        Guild_AcceptJoin,
        Guild_RejectJoin,
        Guild_Quit,
        Guild_Kick,
        Guild_SetRank,
        Guild_Rename,
        Guild_Sync,
        Guild_GetOnlineMemberList,
        Guild_GetMemberStatusList,
        Guild_Search,
        Guild_SearchRecommended,
        Guild_SyncAccount,
        Guild_SetNewLeader,
        Guild_ReadGuildMemberDeck,

        /// <summary>
        /// Guild chat reads and sends, plus card requests, donations and sync made through chat.
        /// </summary>
        GuildChat_ReadRecentChatItems,
        GuildChat_ReadChatItems,
        GuildChat_ReadChatItem,
        GuildChat_SendChatMessage,
        GuildChat_RequestCard,
        GuildChat_DonateCard,
        GuildChat_SyncCard,

        AIDuel_Start,     // AI対戦開始
        AIDuel_Finish,    // AI対戦終了

        /// <summary>
        /// Challenge mode starts and resumes duels directly, with no Wait or Confirm step like the
        /// queued modes.
        /// </summary>
        Challenge_ReadSeasonInfo,
        Challenge_StartDuel,
        Challenge_ResumeDuel,
        Challenge_FinishDuel,
        Challenge_ReadRanking,
        Challenge_ReceiveReward,
        Challenge_ReadRewardInfo,
        Challenge_ReadSeasonRecord,

        /// <summary>
        /// Miscellaneous single-purpose actions: booster tickets, mail, daily missions, collection
        /// rewards and quests.
        /// </summary>
        Booster_UseTicket,
        Mail_Remove,
        Mail_Sync,
        Mail_DeliverParcel,
        Mail_DeliverParcelMany,
        DailyMission_Complete,
        Collection_ReceiveCardReward,
        Collection_ReceiveStarReward,
        Quest_CompleteQuest,
        Quest_CompleteQuestEvent,

        /// <summary>
        /// Event stage start, finish and cancel.
        /// </summary>
        EventStage_Start, 
        EventStage_Finish, 
        EventStage_Cancel,

        /// <summary>
        /// Receipt removal and sync.
        /// </summary>
        Receipt_Remove,
        Receipt_Sync, 

        /// <summary>
        /// Card box reset, plus CardBox_WriteAutoResetRarity.
        /// </summary>
        CardBox_Reset, 
        CardBox_WriteAutoResetRarity, 

        /// <summary>
        /// Count equals the number of entries above it, so it moves whenever an entry is added or
        /// removed.
        /// </summary>
        Count,
    }
}
