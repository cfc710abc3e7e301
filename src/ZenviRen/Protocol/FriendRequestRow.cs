namespace ZenviRen.Protocol
{
	/// <summary>
	/// A friend request: status "I" for one the user sent, "i" for one the user got.
	/// </summary>
	public class FriendRequestRow
	{
		public string status;
	}
}
