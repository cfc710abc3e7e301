using SELRINOR.Network;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// A booster ticket the user holds; RowId is the ticket's id.
	/// </summary>
	public class BoosterTicketRow : DocumentRow
	{
		public string name;
	}
}
