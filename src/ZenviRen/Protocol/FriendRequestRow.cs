namespace ZenviRen.Protocol
{
	/// <summary>
	/// A friend request, keyed by the other user's name: status "I" for one the user sent, "i"
	/// for one the user got.
	/// </summary>
	public class FriendRequestRow
	{
		public long userId;
		public string userName;
		public string status;
	}
}
