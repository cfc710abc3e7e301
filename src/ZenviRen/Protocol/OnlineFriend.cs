namespace ZenviRen.Protocol
{
	/// <summary>
	/// A friend who is connected: status is the kind of duel being played, null when not in one.
	/// </summary>
	public class OnlineFriend
	{
		public long userId;
		public DuelStatus? status;
	}
}
