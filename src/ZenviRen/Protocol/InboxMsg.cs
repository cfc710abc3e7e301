namespace ZenviRen.Protocol
{
	/// <summary>
	/// サーバーから届くインボックスメッセージ: its kind and its text.
	/// </summary>
	public class InboxMsg
	{
		public InboxType type;
		public string message;
		public InboxMsg(InboxType type, string message)
		{
			this.type = type;
			this.message = message;
		}
	}
}
