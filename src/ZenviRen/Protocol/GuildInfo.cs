using System.Collections.Generic;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// A guild as the server shows it: its level, exp towards the next (maxExp 0 at the top
	/// level), members, the week's card support and, for its managers, the join requests.
	/// </summary>
	public class GuildInfo
	{
		public long guildId;
		public string name;
		public int level;
		public int exp;
		public int maxExp;
		public int maxMember;
		public int weeklySupport;
		public GuildOption option;
		public List<GuildMemberInfo> members;
		public List<GuildJoinRequestInfo> joinRequests;
	}

	/// <summary>
	/// The guild's settings: emblem, notice, location, who may join (openType "Public",
	/// "Private", "InviteOnly"; limitType "None", "Level" with the level range).
	/// </summary>
	public class GuildOption
	{
		public string emblemName;
		public string notice;
		public string location;
		public string limitType;
		public string openType;
		public int minLimitLevel;
		public int maxLimitLevel;
	}

	/// <summary>
	/// A member: grade "Member", "Elder", "CoLeader" or "Leader"; lastLogoutTime is null while
	/// connected.
	/// </summary>
	public class GuildMemberInfo
	{
		public long userId;
		public string userName;
		public string leaderName;
		public int level;
		public string grade;
		public bool isOnline;
		public int supportPoint;
		public Timestamp? lastLogoutTime;
	}

	public class GuildJoinRequestInfo
	{
		public long userId;
		public string userName;
		public string leaderName;
		public int level;
		public string introduce;
	}
}
