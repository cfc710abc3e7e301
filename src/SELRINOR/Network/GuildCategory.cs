/*
 * Forwards the Guild and GuildChat calls to the inherited Call, through two classes that are
 * separate categories over the same connection type. Each method passes its call name, an Arg
 * built from its parameters in order, and both callbacks unchanged.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class GuildCategory : RPCCategory
    {
        public GuildCategory(ISilvervineConnection connection) : base(connection, "Guild")
        {
        }

        public void ReadMyGuildAsync(Action<Guild_ReadMyGuild.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadMyGuild", new Guild_ReadMyGuild.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// Create and ChangeOption both carry a GuildOption, so the same option type is sent at
        /// creation and on later changes.
        /// </summary>
        public void CreateAsync(string guildName, GuildOption option, Action<Guild_Create.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Create", new Guild_Create.Arg(guildName, option), callback, errorCallback);
        }

        public void SearchAsync(string guildName, Action<Guild_Search.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Search", new Guild_Search.Arg(guildName), callback, errorCallback);
        }

        /// <summary>
        /// Apply names the guild by its long id, while Search takes a guild name string.
        /// </summary>
        public void ApplyAsync(long guildId, string introduce, Action<Guild_Apply.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Apply", new Guild_Apply.Arg(guildId, introduce), callback, errorCallback);
        }

        /// <summary>
        /// Leave, Disband and ReadMyGuild send empty Args, so no guild is named in the call itself.
        /// </summary>
        public void LeaveAsync(Action<Guild_Leave.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Leave", new Guild_Leave.Arg(), callback, errorCallback);
        }

        public void DisbandAsync(Action<Guild_Disband.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Disband", new Guild_Disband.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// AnswerJoin sends a user name and a bool accept together in one Arg.
        /// </summary>
        public void AnswerJoinAsync(string userName, bool accept, Action<Guild_AnswerJoin.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AnswerJoin", new Guild_AnswerJoin.Arg(userName, accept), callback, errorCallback);
        }

        public void ChangeOptionAsync(GuildOption option, Action<Guild_ChangeOption.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ChangeOption", new Guild_ChangeOption.Arg(option), callback, errorCallback);
        }

        /// <summary>
        /// The grade is sent as a free string, not an enum, so its valid values are not checked
        /// here.
        /// </summary>
        public void ChangeGradeAsync(string userName, string grade, Action<Guild_ChangeGrade.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ChangeGrade", new Guild_ChangeGrade.Arg(userName, grade), callback, errorCallback);
        }

        public void KickAsync(string userName, Action<Guild_Kick.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Kick", new Guild_Kick.Arg(userName), callback, errorCallback);
        }
    }

    /// <summary>
    /// The category string GuildChat, given to the base, keeps these calls apart from the Guild
    /// ones.
    /// </summary>
    public class GuildChatCategory : RPCCategory
    {
        public GuildChatCategory(ISilvervineConnection connection) : base(connection, "GuildChat")
        {
        }

        /// <summary>
        /// Read sends count as given, with no range check here.
        /// </summary>
        public void ReadAsync(int count, Action<GuildChat_Read.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Read", new GuildChat_Read.Arg(count), callback, errorCallback);
        }

        public void PostAsync(string text, Action<GuildChat_Post.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Post", new GuildChat_Post.Arg(text), callback, errorCallback);
        }

        public void RequestCardAsync(string cardName, Action<GuildChat_RequestCard.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("RequestCard", new GuildChat_RequestCard.Arg(cardName), callback, errorCallback);
        }

        /// <summary>
        /// SupportCard picks a chat entry by a user's long id and a long chat index, and names the
        /// card as a plain string rather than a CardName.
        /// </summary>
        public void SupportCardAsync(long userId, long chatIndex, string cardName, Action<GuildChat_SupportCard.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SupportCard", new GuildChat_SupportCard.Arg(userId, chatIndex, cardName), callback, errorCallback);
        }
    }
}
