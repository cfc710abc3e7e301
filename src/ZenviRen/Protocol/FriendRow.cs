namespace ZenviRen.Protocol
{
	/// <summary>
	/// A friend of the user.
	/// </summary>
	public class FriendRow
	{
	}
}
