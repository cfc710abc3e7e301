using System.Collections.Generic;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// One line of a guild's chat, numbered by chatIndex in the order written. type "Chat" (a
	/// member's text), "Notice" (noticeType "RoomCreated", "Join", "Quit", "Kick", a grade's name
	/// or "LevelUp", with noticeParams) or "RequestCard" (a member asks for cardName: count of
	/// maxCount given until expire, by the supporters).
	/// </summary>
	public class GuildChatEntry
	{
		public long chatIndex;
		public string type;
		public long userId;
		public string userName;
		public string leaderName;
		public string text;
		public Timestamp time;
		public string noticeType;
		public List<string> noticeParams;
		public string cardName;
		public int count;
		public int maxCount;
		public Timestamp expire;
		public List<long> supporters;
	}
}
