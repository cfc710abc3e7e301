namespace ZenviRen.Protocol
{
	/// <summary>
	/// Another user as lists show them: name, level, the card of the profile picture and the
	/// guild; guildLevel is null outside a guild.
	/// </summary>
	public class UserCacheItem
	{
		public long userId;
		public string userName;
		public int level;
		public string profileImage;
		public bool isInGuild;
		public string guildName;
		public int? guildLevel;
	}
}
