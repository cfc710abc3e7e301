namespace ZenviRen.Protocol
{
	/// <summary>
	/// A friend of the user, keyed by the friend's name.
	/// </summary>
	public class FriendRow
	{
		public long userId;
		public string userName;
	}
}
