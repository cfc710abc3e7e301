using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// The user's account: id, name and the timezone the user's days are counted in.
	/// </summary>
	public class AccountRow
	{
		public long userId;
		public string name;
		public TimezoneOffset timezoneOffset;
	}
}
