using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// The user's account: id, name, the timezone the user's days are counted in and the number of
	/// the tutorial's guides finished.
	/// </summary>
	public class AccountRow
	{
		public long userId;
		public string name;
		public TimezoneOffset timezoneOffset;
		public int tutorialProgress;
	}
}
